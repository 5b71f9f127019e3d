/*
 * Passes animation events from a child object up to the parent as "SendAnimationEvent". It does
 * nothing when no parent is set and raises no error when no receiver exists.
 */
using UnityEngine;

namespace GartaLin.Classes.AnimalActions
{
    public class RavenAnimationHandler : MonoBehaviour
    {
        public GameObject parrent;

        public void SendAnimEvent(string name)
        {
            if (parrent)
            {
                parrent.SendMessage("SendAnimationEvent", name, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
