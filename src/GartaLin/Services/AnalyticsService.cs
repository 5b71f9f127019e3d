using System.Collections.Generic;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    /// <summary>
    /// Published by other systems. name and parameters pass straight to Analytics.CustomEvent.
    /// </summary>
    public class SendAnalyticsEvent
    {
        public string name;
        public Dictionary<string, object> parameters;
    }

    /// <summary>
    /// Отправляет события игры в Unity Analytics.
    /// </summary>
    public class AnalyticsService : SystemServiceMonoBehavior
    {
        public override void Setup()
        {
            base.Setup();
            // Sends one custom event for every published SendAnalyticsEvent.
            this.OnEvent<SendAnalyticsEvent>().Subscribe(x => UnityEngine.Analytics.Analytics.CustomEvent(x.name, x.parameters));
        }
    }
}
