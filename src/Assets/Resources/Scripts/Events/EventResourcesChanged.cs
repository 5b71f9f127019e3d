/*
 * Event message pairing a resource type with an integer count.
 */
using System;

namespace GartaLin
{
	public class EventResourcesChanged
	{
		public Resource.eType Type;
		public int Count;
	}
}
