/*
 * Declares plain data messages for resource limits and for pushing and popping resources; none of
 * them holds logic.
 */
using System.Reflection.Emit;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin
{
	public class EventMaxResourcesReached
	{
		public Resource.eType type;
	}
	
	public class AddMaxResourcesCmd
	{
		public int maxResources;
	}
		
	public class PushResourcesCmd
	{
		public Resource[] resources;
		public bool isPlayerAchievement = false;

	}
	
	public class PopResourcesCmd
	{
		public Resource[] resources;
	}
}
