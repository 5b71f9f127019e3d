/*
 * Event message carrying a single ResourceMapEntity reference as its target.
 */
using GartaLin.Classes;

namespace GartaLin.Events
{
	public class EventObjectMoved
	{
		public ResourceMapEntity target;
	}
}
