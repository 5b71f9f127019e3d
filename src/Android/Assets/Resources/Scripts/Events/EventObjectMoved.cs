using GartaLin.Classes;
using GartaLin.Controllers.States;

namespace GartaLin.Events
{
	public class EventObjectMoved
	{
		public ResourceMapEntity target;
	}
}
