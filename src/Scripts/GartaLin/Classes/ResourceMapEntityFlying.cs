/*
 * Extends the base resource for objects that fly into a worker when their task finishes, instead
 * of vanishing at once. OnTaskFinished starts the flight by setting isLerpState and lerpTransform
 * to the first worker on the task, and shrinks the object. OnUpdate then drifts toward that worker
 * and fades out until lerpTimeout is used up, then deactivates the object. With no worker found,
 * the object is deactivated immediately.
 */
using UnityEngine;
using GartaLin.Services;
namespace GartaLin.Classes
{
    public class ResourceMapEntityFlying : ResourceMapEntity
    {
        [HideInInspector]
        public bool isLerpState;

        [HideInInspector]
        public SpriteRenderer sprite;

        [HideInInspector]
        public Transform lerpTransform;

        [HideInInspector]
        public float lerpTimeout = 1f;

        public override void Awake()
        {
            base.Awake();
            // Keeps the object active after the base finish so the flight can play.
            deactivateOnFinished = false;

            sprite = GetComponentInChildren<SpriteRenderer>();
        }
        /// <summary>
        /// Once the task finished, clicks are ignored entirely.
        /// </summary>
        public override void OnInputDown()
        {
            if (!isTaskCompleted)
                base.OnInputDown();
        }

        public override void OnTaskFinished()
        {
            base.OnTaskFinished();

            var fx = new PlayFXCmd();
            fx.position = this.transform.position;
            fx.fxName = "fx-resources-gold";
            Publish(fx);

            var workerManager = uFrame.Kernel.uFrameKernel.Container.Resolve<WorkerManager>();
            var workers = workerManager.GetWorkersForTaskTarget(this);


            // Only the first worker returned is followed.
            if (workers.Length > 0)
            {
                isLerpState = true;
                lerpTransform = workers[0].transform;


                iTween.ScaleTo(this.gameObject, iTween.Hash("scale", Vector3.one * 0.3f, "time", 1.0F));
                
            }
            else
            {
                gameObject.SetActive(false);
            }

            var evt = new HideOutlineHintCmd();
            evt.target = this;
            Publish(evt);


            this.isEnabled = false;
        }

        public override bool IsWorkAvailable()
        {
            return base.IsWorkAvailable() && !isTaskCompleted;
        }
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (isLerpState)
            {
                // Counting down at twice real time, a timeout of 1 lasts 0.5 s, and alpha falls
                // from 1 to 0 over the same span.
                lerpTimeout -= Time.deltaTime * 2f;

                if (lerpTimeout < 0)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    transform.position = Vector3.Lerp(transform.position, lerpTransform.position, Time.deltaTime * 2);
                    sprite.color = new Color(1, 1, 1, lerpTimeout);
                }
            }
        }
    }
}
