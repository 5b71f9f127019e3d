using System.Reflection.Emit;
using UnityEngine;
using GartaLin.Classes.Resources;
using uFrame.Attributes;
using uFrame.Kernel;
using uFrame.MVVM.Commands;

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
