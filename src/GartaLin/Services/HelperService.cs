using System.Collections.Generic;
using GartaLin.Classes.Path;
using GartaLin.Interfaces;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// One request to show a pointer arrow, either over a hintable target or at a fixed world
    /// position.
    /// </summary>
    public class ShowArrowCmd
    {
        public IHintable target;
        public Vector3 position;
        public float timeout = 3f;
        public float scale = 1f;
    }

    public class ShowErrorPathCmd
    {
        public Path path;
    }

    /// <summary>
    /// Стрелки-указатели (копии arrowOriginal) и точки дороги до препятствия (копии dotOriginal).
    /// </summary>
    public class HelperService : SystemServiceMonoBehavior
    {
        /// <summary>
        /// Templates that stay hidden; every arrow and dot on screen is an Instantiate copy under
        /// the same parent.
        /// </summary>
        public GameObject arrowOriginal;
        public GameObject dotOriginal;

        private Dictionary<string, GameObject> arrows = new Dictionary<string, GameObject>();
        /// <summary>
        /// Holds both arrows and path dots. Only objects listed here expire on their own. Arrows
        /// made through a direct ShowArrow call stay until HideArrow or scene unload.
        /// </summary>
        private Dictionary<GameObject, float> timeouts = new Dictionary<GameObject, float>();
        private int counter;

        public override void Setup()
        {
            base.Setup();
            arrowOriginal.SetActive(false);
            dotOriginal.SetActive(false);
            this.OnEvent<ShowArrowCmd>().Subscribe(x =>
            {
                // одна стрелка на цель: повторная команда только продлевает ее
                var id = x.target != null ? ((Component)x.target).name : "cmd" + counter++;
                if (x.target != null)
                {
                    ShowArrow(id, x.target);
                }
                else
                {
                    ShowArrow(id, x.position, Vector3.zero);
                }
                // arrows[id] always exists here because ShowArrow stores it. A repeat command for
                // the same target resets both scale and countdown.
                arrows[id].transform.localScale = Vector3.one * x.scale;
                timeouts[arrows[id]] = x.timeout;
            });
            this.OnEvent<ShowErrorPathCmd>().Subscribe(x =>
            {
                // Each point gets its own dot that lives 2 seconds. Dots live only in timeouts,
                // never in arrows.
                foreach (var point in x.path.GetPathToBlocker(1f))
                {
                    var dot = Instantiate(dotOriginal, dotOriginal.transform.parent);
                    dot.transform.position = point;
                    dot.SetActive(true);
                    timeouts[dot] = 2f;
                }
            });
            this.OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Unloaded).Subscribe(x =>
            {
                foreach (var arrow in arrows.Values) Destroy(arrow);
                foreach (var item in timeouts.Keys) Destroy(item);
                arrows.Clear();
                timeouts.Clear();
            });
        }

        public void ShowArrow(string id, IHintable target)
        {
            // The arrow sits 0.5 units above the target's progress bar position.
            ShowArrow(id, target.GetProgressBarPosition() + Vector3.up * 0.5f, Vector3.zero);
        }

        public void ShowArrow(string id, Vector3 position, Vector3 rotation)
        {
            GameObject arrow;
            // The null check also catches an arrow Unity has already destroyed, so a new copy is
            // made under the same id.
            if (!arrows.TryGetValue(id, out arrow) || arrow == null)
            {
                arrow = Instantiate(arrowOriginal, arrowOriginal.transform.parent);
                arrow.name = "arrow-" + id;
                arrows[id] = arrow;
            }
            arrow.transform.position = position;
            arrow.transform.eulerAngles = rotation;
            arrow.SetActive(true);
        }

        public void HideArrow(string id)
        {
            GameObject arrow;
            if (arrows.TryGetValue(id, out arrow))
            {
                arrows.Remove(id);
                timeouts.Remove(arrow);
                Destroy(arrow);
            }
        }

        public void Update()
        {
            // Walks a copy of the keys, because the loop writes and removes dictionary entries.
            foreach (var item in new List<GameObject>(timeouts.Keys))
            {
                timeouts[item] -= Time.deltaTime;
                if (timeouts[item] <= 0f)
                {
                    timeouts.Remove(item);
                    // An expired arrow is also dropped from arrows, so no id keeps pointing at a
                    // destroyed object.
                    foreach (var pair in new List<KeyValuePair<string, GameObject>>(arrows))
                    {
                        if (pair.Value == item)
                        {
                            arrows.Remove(pair.Key);
                        }
                    }
                    Destroy(item);
                }
            }
        }
    }
}
