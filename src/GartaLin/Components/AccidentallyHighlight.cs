/*
 * Sends a PunchHighlight message to its own game object at random intervals of 7 to 15 seconds,
 * drawing a new interval after each send.
 */
using UnityEngine;

namespace GartaLin.Components
{
    public class AccidentallyHighlight : MonoBehaviour
    {
        private const float min_timeout_c = 7f;
        private const float max_timeout_c = 15f;

        [HideInInspector]
        public float timeout;

        public void Awake()
        {
            timeout = Random.Range(min_timeout_c, max_timeout_c);
        }

        public void Update()
        {
            timeout -= Time.deltaTime;
            // Any frame overshoot is dropped, because the timer is reset to a fresh random
            // interval and not added to.
            if(timeout < 0f){
                gameObject.SendMessage ("PunchHighlight");
                timeout = Random.Range(min_timeout_c, max_timeout_c);
            }
        }
    }
}
