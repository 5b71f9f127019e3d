/*
 * When the repair task on this entity finishes, the base handling runs first and then a
 * BigFireStartEvent is published.
 */
using GartaLin.Services;
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Utils;
using uFrame.IOC;
using UniRx;

namespace GartaLin.Classes
{
    public class BigFireEntity : ResourceRepairable
    {
        public override void OnTaskFinished()
        {
            base.OnTaskFinished();
            Publish(new BigFireStartEvent());
        }
    }
}
