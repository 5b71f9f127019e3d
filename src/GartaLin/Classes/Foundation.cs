/*
 * Spawns a produced resource as a new object from a prefab chosen by type and count. It is placed
 * at producePoint relative to the foundation, with a punch-scale tween and a PlayFXCmd. Only the
 * latest spawn is remembered, and isEmpty reports whether it is gone or inactive.
 */
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Площадка, на которой появляется произведенный ресурс (префаб Resources "SimpleResources/&lt;тип&gt;[_middle|_big|_very_big]").
    /// Ребенок "progress" показывает ход производства, fx - эффект ускорения.
    /// </summary>
    public class Foundation : ResourceMapEntity
    {
        public Vector3 producePoint;
        public GameObject fx;

        protected GameObject spawned;

        public virtual GameObject Spawn(Resource.eType type, int count)
        {
            // Count 1 adds no suffix, 2 adds _middle and 3 adds _big; every other count, including
            // 0 and negatives, adds _very_big. So a count of 2 loads
            // SimpleResources/<type>_middle.
            var prefabName = type.ToString().ToLower() + (count == 1 ? "" : count == 2 ? "_middle" : count == 3 ? "_big" : "_very_big");
            spawned = Instantiate(Resources.Load("SimpleResources/" + prefabName)) as GameObject;
            spawned.SendMessage("OnSceneLoaded");
            spawned.transform.parent = transform.parent;
            spawned.transform.position = transform.position + producePoint;
            iTween.PunchScale(spawned, iTween.Hash("amount", Vector3.one * 0.3f));
            Publish(new PlayFXCmd { fxName = "fx-barrier-small-fin", position = transform.position });
            return spawned;
        }

        public virtual bool isEmpty()
        {
            return spawned == null || !spawned.activeSelf;
        }

        public void SetState(float state)
        {
            var progress = transform.FindChild("progress");
            if (progress != null)
            {
                // The state is clamped to 0..1 and used as the x scale of the progress child; a
                // missing child is ignored.
                progress.localScale = new Vector3(Mathf.Clamp01(state), 1f, 1f);
            }
        }

        public void toggleFx(bool flag)
        {
            if (fx != null)
            {
                fx.SetActive(flag);
            }
        }
    }
}
