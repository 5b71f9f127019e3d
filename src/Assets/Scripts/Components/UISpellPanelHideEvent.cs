/*
 * Plain message types passed through the uFrame kernel between UISpellSlot, UISpellPanel and the
 * code that drives the spell bar. Each one carries only the slot index, points, type or flag that
 * its handler reads.
 */
using uFrame.Kernel;

namespace GartaLin.Components
{

    public class UISpellSlotClickedEvent
    {
        public int slotIdx;
    }

    public class UISpellPanelHideEvent
    {
        public bool hide;
    }

    public class UISpellSlotPositionChange
    {
        public int index;
        public float points;
        public Services.eSpellType type;
    }

    public class UISpellSlotSetActiveEvent {
		public int index;
		public bool isActive;
	}
    public class UISpellSloDisableEvent
    {
        public int index;
        public bool isActive;
    }

}
