/*
 * Plain event payloads: one names a hit resource entity, and two carry an enabled flag with a
 * guid.
 */
namespace GartaLin.Classes
{
    public class OnResourceHitEvent
    {
        public ResourceMapEntity target;
    }

    public class SetEnableEvent
    {
        public bool enabled;
        public string guid;
    }

    public class SetArrorEvent
    {
        public bool enabled;
        public string guid;
    }
}
