/*
 * Base for a level goal built from one configuration section. The id defaults to empty and the
 * header defaults to the id, passed through TR._. Subclasses supply completion, targets and event
 * handling; by default a goal is never complete and has no targets.
 */
using GartaLin.Interfaces;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes.Goals
{
    /// <summary>
    /// Задача уровня из секции конфигурации (id, header). Пока указатель над задачей, над ее целями стрелки.
    /// </summary>
    public abstract class BaseGoal
    {
        public string id;
        public string header;
        public IniSectionAccessor accessor;

        protected BaseGoal(IniSectionAccessor accessor)
        {
            this.accessor = accessor;
            id = accessor.GetString("id", string.Empty);
            header = TR._(accessor.GetString("header", id));
        }

        public virtual bool IsComplete()
        {
            return false;
        }

        public virtual string GetDescription()
        {
            return header;
        }

        public virtual void OnEvent(string ev, params object[] data)
        {
        }

        public virtual GameObject[] GetTargets()
        {
            return new GameObject[0];
        }

        public virtual GameObject[] GetAttentionTargets()
        {
            return GetTargets();
        }

        /// <summary>
        /// The first arrows appear at once instead of waiting for the first tick.
        /// </summary>
        public virtual void OnHighlightStart()
        {
            OnHighlightTick();
        }

        public virtual void OnHighlightTick()
        {
            foreach (var target in GetTargets())
            {
                var hintable = target.GetComponent<IHintable>();
                // Targets without an IHintable component, or inactive in the hierarchy, get no
                // arrow. Each tick sends a new command with a 1.1 timeout, so keeping arrows for
                // the whole highlight relies on the tick being called again.
                if (hintable != null && target.activeInHierarchy)
                {
                    uFrameKernel.Instance.Publish(new ShowArrowCmd { target = hintable, timeout = 1.1f });
                }
            }
        }

        public virtual void OnHighlightStop()
        {
        }

        public virtual void Stop()
        {
        }
    }
}
