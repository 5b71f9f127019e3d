/*
 * An ice block that keeps a linked resource entity disabled until a BigFireStartEvent arrives. It
 * then deactivates itself, enables that entity and publishes an ice-block effect at its position.
 * BigFireStartEvent is an empty class that serves as the event type.
 */
using System;
using GartaLin.Services;
using UnityEngine;
using UniRx;

namespace GartaLin.Classes
{
    public class BigFireStartEvent
    {
    }

    public class IceItem : MapEntity
    {
        public ResourceMapEntity lockTarget;

        public override void Awake()
        {
            base.Awake();

            // lockTarget must be assigned in the inspector; it is disabled from Awake onward.
            lockTarget.isEnabled = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            this.OnEvent<BigFireStartEvent>().Subscribe(x =>
            {
                Hide();
            });
        }

        public void Hide()
        {
            gameObject.SetActive(false);

            lockTarget.isEnabled = true;

            PlayFXCmd fx = new PlayFXCmd();
            fx.position = transform.position;
            fx.fxName = "fx-ice_block";
            Publish(fx);
        }
    }
}
