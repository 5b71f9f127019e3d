/*
 * The finished picture of a jigsaw level. On Awake it becomes fully transparent unless the current
 * profile already marks this puzzle completed, and Complete fades it in over about one second. The
 * puzzle number is the text after the first underscore in the loaded scene name, so a scene named
 * level_3 gives 3.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    class JigsawFullImage : MonoBehaviour
    {
        public void Awake()
        {
            int puzzleNumber = int.Parse(Application.loadedLevelName.Split('_')[1]);
            if (!UserProfileManager.GetInstance().GetCurrentProfile().IsPuzzleCompleted(puzzleNumber))
            {
                GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            }
        }

        public void Complete()
        {
            StartCoroutine(_Complete());
        }

        public IEnumerator _Complete()
        {
            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            {
                float t = 0;

                renderer.color = new Color(1, 1, 1, t);
                while (t < 1)
                {
                    t += Time.deltaTime;
                    // Clamping makes the final alpha exactly 1 and ends the loop.
                    t = Mathf.Clamp01(t);
                    renderer.color = new Color(1, 1, 1, t);
                    yield return null;
                }
            }
        }
    }
}
