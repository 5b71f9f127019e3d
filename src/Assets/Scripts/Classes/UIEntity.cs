/*
 * UI base component whose Update forwards to an overridable OnUpdate; Awake and Start are empty
 * hooks.
 */
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin
{
    public class UIEntity : uFrameComponent
    {
	    public virtual void Awake()
	    {

	    }

        public virtual void Start()
        {

        }

		public virtual void Update () 
		{
            OnUpdate();
		}

        public virtual void OnUpdate()
        {

        }
    }
}
