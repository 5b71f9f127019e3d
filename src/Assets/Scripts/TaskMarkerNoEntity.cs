/*
 * Marker variant that counts down one second from each fetch and reports IsNeedRelease once the
 * time has passed. Its Update replaces the base clip animation.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class TaskMarkerNoEntity : TaskMarkerEntity
    {
        float timeout;

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            timeout = 1.0f;
        }

        public override void Update()
        {
            timeout -= Time.deltaTime;
        }

        public bool IsNeedRelease()
        {
            return timeout < 0f;
        }
    }
}
