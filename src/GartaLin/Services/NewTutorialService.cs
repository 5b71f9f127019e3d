/*
 * Shows one tutorial step at a time. A TutorialTarget subclass decides what to highlight: either a
 * fixed world position or a resource map entity. Starting a target narrows InputService.filter,
 * shows a helper arrow and publishes ShowHoleCmd, and stopping it undoes those steps and clears
 * the filter. NewTutorialService keeps the current target and a completion type. Input,
 * empty-input and star-collected events end the step when they match that type. Ending a step also
 * hides the window and broadcasts ON_TUTORIAL_COMPLETE. The order of calls matters: Stop always
 * runs before a new target starts, because both target kinds share the single input filter.
 */
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;
using GartaLin.Components;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GartaLin.Services;
using GartaLin.Classes;
using GartaLin.Utils;

namespace GartaLin.Services
{
    /// <summary>
    /// Base target with no object of its own; the message is translated once, when the target is
    /// constructed.
    /// </summary>
    public class TutorialTarget
    {
        protected string message;

        public TutorialTarget(string message)
        {
            this.message = TR._(message);
        }

        public virtual GameObject GetTargetGameObject()
        {
            return null;
        }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        /// <summary>
        /// Because the base GetTargetGameObject returns null, a position target only matches a null
        /// object, so OBJECT completion suits entity targets.
        /// </summary>
        public virtual bool IsInput(GameObject obj)
        {
            return obj == GetTargetGameObject();
        }

        public virtual void SetupWindow(RectTransform tutorialWindow)
        {
        }
    }

    public class TutorialTargetPosition : TutorialTarget
    {
        private Vector3 position;
        private Vector3 rotation;

        public TutorialTargetPosition(Vector3 position, Vector3 rotation, string message)
            :base(message)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public override void Start()
        {
            base.Start();
            // Sets the input filter to the kernel's own game object instead of a scene object;
            // Stop sets it back to null.
            uFrameKernel.Container.Resolve<InputService>().filter = uFrame.Kernel.uFrameKernel.Instance.gameObject;
            uFrameKernel.Container.Resolve<HelperService>().ShowArrow("tutorial", position, rotation);
            uFrame.Kernel.uFrameKernel.Instance.Publish(new ShowHoleCmd() { position = position} );
        }

        public override void Stop()
        {
            base.Stop();
            uFrameKernel.Container.Resolve<HelperService>().HideArrow("tutorial");
            uFrame.Kernel.uFrameKernel.Instance.Publish(new HideHoleCmd() );
            uFrameKernel.Container.Resolve<InputService>().filter = null;
        }

        public override void SetupWindow(RectTransform tutorialWindow)
        {
            base.SetupWindow(tutorialWindow);
            // Position targets always put the window at the world origin instead of near the
            // highlighted point.
            tutorialWindow.position = Vector3.zero;
            tutorialWindow.GetComponentInChildren<Text>().text = message;
        }
    }

    public class TutorialTargetResourceMapEntity : TutorialTarget
    {
        public const float top_offset_c = 40.0f;
        public const float right_offset_c = 40.0f;
        public const float left_offset_c = 40.0f;

        public ResourceMapEntity target;

        public TutorialTargetResourceMapEntity(ResourceMapEntity go, string message)
            : base(message)
        {
            target = go;
        }

        public override GameObject GetTargetGameObject()
        {
            return target.gameObject;
        }

        public override void Start()
        {
            base.Start();
            uFrameKernel.Container.Resolve<InputService>().filter = target.gameObject;
            // The arrow is keyed by the entity's guid, and Stop hides it with the same key.
            uFrameKernel.Container.Resolve<HelperService>().ShowArrow(target.GetGuid(), target);
            uFrame.Kernel.uFrameKernel.Instance.Publish(new ShowHoleCmd() { obj = target.gameObject });
        }

        public override void Stop()
        {
            base.Stop();
            uFrameKernel.Container.Resolve<HelperService>().HideArrow(target.GetGuid());
            uFrame.Kernel.uFrameKernel.Instance.Publish(new HideHoleCmd());
            uFrameKernel.Container.Resolve<InputService>().filter = null;
        }

        public override void SetupWindow(RectTransform tutorialWindow)
        {
            base.SetupWindow(tutorialWindow);
            tutorialWindow.position = target.transform.position;
            tutorialWindow.GetComponentInChildren<Text>().text = message;

            // The canvas layout is rebuilt first so the corners FitToScreen reads match the new
            // text size.
            Canvas.ForceUpdateCanvases();
            FitToScreen(tutorialWindow);
        }

        /// <summary>
        /// Moves the window back inside screen bounds inset by 40 pixels on the left, right and
        /// top; the bottom edge is not checked. The corners are read once, before any move. The
        /// window is pushed down by its largest overshoot above the top, then right by its largest
        /// overshoot past the left edge, then left past the right edge. For example, a corner 0.5
        /// units above the limit moves the window 0.5 down. The variable offsetY also holds the x
        /// offsets.
        /// </summary>
        public void FitToScreen(RectTransform window)
        {
            Vector3[] corners = new Vector3[4];
            window.GetWorldCorners(corners);
            Vector3 min = Camera.main.ScreenToWorldPoint(new Vector3(left_offset_c, 0));
            Vector3 max = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width - right_offset_c, Screen.height - top_offset_c));

            float offsetY = 0;
            for (int i = 0; i < corners.Length; i++)
            {
                float y = max.y;
                if (corners[i].y > y)
                {
                    float yoffset = corners[i].y - y;
                    if (yoffset > offsetY)
                    {
                        offsetY = yoffset;
                    }
                }
            }

            if (offsetY > 0)
            {
                window.transform.position += Vector3.down * offsetY;
            }

            offsetY = 0;
            for (int i = 0; i < corners.Length; i++)
            {
                if (corners[i].x < min.x)
                {
                    float xoffset = -corners[i].x + min.x;
                    if (xoffset > offsetY)
                    {
                        offsetY = xoffset;
                    }

                }
            }

            if (offsetY > 0)
            {
                window.transform.position += Vector3.right * offsetY;
            }

            offsetY = 0;
            for (int i = 0; i < corners.Length; i++)
            {
                if (corners[i].x > max.x)
                {
                    float xoffset = corners[i].x - max.x;
                    if (xoffset > offsetY)
                    {
                        offsetY = xoffset;
                    }
                }
            }

            if (offsetY > 0)
            {
                window.transform.position += Vector3.left * offsetY;
            }
        }
    }

	public class NewTutorialService : uFrame.Kernel.SystemServiceMonoBehavior 
    {
        /// <summary>
        /// ANYKEY ends on any object hit, or on an empty hit of NORMAL input. OBJECT ends only when
        /// the target accepts the hit object. STAR_COLLECTED ends on a collected star. NONE marks
        /// that no step is running.
        /// </summary>
        public enum eTutorialType
        {
            ANYKEY,
            OBJECT,
            NONE,
            STAR_COLLECTED
        }

        public RectTransform tutorialWindow;

        private TutorialTarget currentTarget;
        private eTutorialType currentType;

        public override void Setup()
        {
            base.Setup();

            OnEvent<InputHitObjectEvent>().Subscribe(OnInputEvent);
            OnEvent<InputHitEmptyEvent>().Subscribe(OnInputEmptyEvent);
            OnEvent<StarCollectedEvent>().Subscribe(OnStarCollected);

            // The window stays hidden until ShowTutorial turns it on.
            tutorialWindow.gameObject.SetActive(false);
        }


        public void OnInputEmptyEvent(InputHitEmptyEvent x)
        {
            if(currentTarget == null)
            {
                return;
            }

            if (x.inputType == eInputType.NORMAL && currentTarget != null && currentType == eTutorialType.ANYKEY)
            {
                StopTutorial();
            }
        }

        public void OnStarCollected(StarCollectedEvent e)
        {
            if(currentTarget == null)
            {
                return;
            }

            if(currentType == eTutorialType.STAR_COLLECTED)
            {
                StopTutorial();
            }
        }

        public void OnInputEvent(InputHitObjectEvent x)
        {
            if(currentTarget == null)
            {
                return;
            }

            if (x.inputType == eInputType.NORMAL && currentTarget != null && currentTarget.IsInput(x.gameObject) && currentType == eTutorialType.OBJECT)
            {
                StopTutorial();
            }

            // Unlike the empty-hit handler, this ends an ANYKEY step whatever the input type is.
            if(currentType == eTutorialType.ANYKEY)
            {
                StopTutorial();
            }
        }

        /// <summary>
        /// Calling this with no current target does nothing, so the completion broadcast is sent
        /// once per step.
        /// </summary>
        public void StopTutorial()
        {
            if (currentTarget != null)
            {
                currentTarget.Stop();
                currentTarget = null;
                currentType = eTutorialType.NONE;
                tutorialWindow.gameObject.SetActive(false);
                PlayMakerFSM.BroadcastEvent("ON_TUTORIAL_COMPLETE");
            }
        }

        /// <summary>
        /// Nothing happens when the tutorial option is off.
        /// </summary>
        public void ShowTutorial(TutorialTarget target, eTutorialType type)
        {
            if (OptionsManager.Tutorial)
            {
                if (currentTarget != null)
                {
                    // Any running step is stopped before the checks below, so it ends even if the
                    // new step is then skipped.
                    StopTutorial();
                }

                // An entity that already has a task gets no tutorial step.
                if(target is TutorialTargetResourceMapEntity && uFrameKernel.Container.Resolve<TaskService>().GetTaskForTarget((target as TutorialTargetResourceMapEntity).target) != null)
                {
                    return;
                }

                // Прежде чем показать туториал нам нужно спрятать все визуализаторы
                uFrameKernel.Container.Resolve<FloatResourceVisualizer>().HideAll();

                currentTarget = target;
                // Start runs before the window is activated, and SetupWindow after it, so the
                // canvas update inside SetupWindow runs on an active window.
                target.Start();
                tutorialWindow.gameObject.SetActive(true);
                target.SetupWindow(tutorialWindow);
                currentType = type;
            }
        }

	}
}
