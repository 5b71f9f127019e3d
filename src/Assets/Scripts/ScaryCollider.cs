/*
 * Scares workers that come near this object. Each time timer.Tick() allows it, every worker within
 * radius is checked on the XY plane, except CUSTOM1 workers. With SECRET_2 equipped, each such
 * worker only triggers ScaryMe on this object. Otherwise the worker is scared and an achievement
 * count, an OnScaryWorker message, a sound and an optional FSM event follow. A worker still in
 * range is processed again on every tick, and LevelGameWin disables the component, which ends the
 * checks.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using GartaLin.Services;
using uFrame.Kernel;
using GartaLin.Classes;
using UniRx;

namespace GartaLin.Classes
{
    public class ScaryCollider : uFrameComponent
    {

        public float radius = 1.0f;

        WorkerManager workerManager;
        public bool sendFSMEvent;
        PlayMakerFSM fsm;
        /// <summary>
        /// Gates the worker scan in Update through Tick(); it is constructed with 0.1.
        /// </summary>
        Timer timer = new Timer(0.1f);

        public ScaryCollider() : base()
        {
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // Until this resolves, workerManager is null and Update does nothing.
            workerManager = uFrameKernel.Container.Resolve<WorkerManager>();
            fsm = GetComponent<PlayMakerFSM>();
            this.OnEvent<LevelGameWin>().Subscribe(x =>
            {
                // Disabling the component stops Unity from calling Update, so no more workers are
                // scared after a win.
                enabled = false;
            });
        }

        void Update()
        {
            if (workerManager != null && timer.Tick())
            {
                var workers = workerManager.GetAllWorkers();
                for (int i = 0; i < workers.Count; i++)
                {
                    // Vector2.Distance ignores z, so height differences between layers do not
                    // matter.
                    if (Vector2.Distance(workers[i].transform.position, transform.position) <= radius &&
                        workers[i].workerType != WorkerEntity.eWorkerType.CUSTOM1)
                    {
                        // The SecretTwo equipment check runs per worker in range, so ScaryMe may
                        // be sent several times in one tick.
                        if (uFrameKernel.Container.Resolve<EquipmentService>().GetCurrentEquipment() == EquipmentService.eEquipmentType.SECRET_2)
                        {
                            gameObject.SendMessage("ScaryMe", SendMessageOptions.DontRequireReceiver);
                            continue;
                        }


                        var achievement = new AchievementCounterEvent();
                        achievement.count = 1;
                        achievement.ev = "SCARY_WORKER";
                        Publish(achievement);

                        // Lets other components on this object react, passing the scared worker's
                        // position.
                        SendMessage("OnScaryWorker", workers[i].transform.position, SendMessageOptions.DontRequireReceiver);
                        workers[i].StartScary();

                        SoundManager.GetInstance().PlaySound("fear_worker");


                        // The FSM event is sent only when enabled in the inspector and a
                        // PlayMakerFSM exists on this object.
                        if (sendFSMEvent && fsm != null)
                        {
                            fsm.SendEvent("ON_SCARY");
                        }


                    }
                }
            }
        }
    }
}
