/*
 * Makes a map object that a worker carries to the PandaHome found in the scene. Its availability
 * checks ask for a path from this object to the home by publishing a PathRequestEvent and reading
 * the result the event carries back, and TaskService rates that path. When a task is set up,
 * queued steps unlink this object from the path graph, hide its sprites and put the worker in a
 * panda moving state. The worker then walks to the home, which reveals its next child, and the
 * worker is reset. A timer fires an idle animation trigger at random intervals.
 */
using System.Linq;
using UnityEngine;
using GartaLin.Services;
using GartaLin.Interfaces;
using GartaLin.Classes.Path;
using GartaLin.Classes.CharacterActions;
using uFrame.Kernel;
using System;
using GartaLin.Utils;

namespace GartaLin.Classes
{
public class PandaEntity : ResourceMapEntity
{
    PandaHome home = null;
    Timer timer;

    public float idleMin = 10;
    public float idleMax = 25;

    public override void Awake ()
    {
        base.Awake ();
        home = GameObject.FindObjectOfType<PandaHome>();

        // The first idle delay is random between idleMin and idleMax; OnUpdate draws a fresh delay
        // after every trigger.
        timer = new Timer(UnityEngine.Random.Range(idleMin, idleMax), -1);
    }

    public override bool IsWorkAvailable()
    {
        TaskService taskService = uFrameKernel.Container.Resolve<TaskService> ();
        // Work also requires that a PandaHome was found in Awake.
        return base.IsWorkAvailable() && home != null;
    }

    public override void OnUpdate ()
    {
        base.OnUpdate ();

        if (timer.Tick())
        {
            timer.Restart(UnityEngine.Random.Range(idleMin, idleMax));
            GetComponent<Animator>().SetTrigger("idle");
        }
    }

    public override eAvailableStatus IsOutlineAvailable ()
    {

        // Only refines statuses the base has not already ruled out: anything other than
        // UNAVAILABLE is replaced by the status of the path to the home. Assumes home was found in
        // Awake.
        eAvailableStatus result = base.IsOutlineAvailable ();
        if (result != eAvailableStatus.UNAVAILABLE) 
        {
            TaskService taskService = uFrameKernel.Container.Resolve<TaskService> ();
            return taskService.GetPathAvailableStatus (gameObject, home.gameObject);
        } 
        else 
        {
            return result;
        }
    }

    public override bool IsWorkAvailableForBot ()
    {
        var request = new PathRequestEvent { from = this.gameObject, to = home.gameObject };
        Publish(request);
        // The bot check adds that the path exists, has points and has no blocker on it.
        return base.IsWorkAvailableForBot() && request.result != null && request.result.IsValid() && !request.result.IsBlocked();
    }

    public override bool CanTransiteToPending ()
    {
        TaskService taskService = uFrameKernel.Container.Resolve<TaskService> ();

        var request = new PathRequestEvent { from = this.gameObject, to = home.gameObject };
        Publish(request);
        var path = request.result;

        var pathAvailableResult = taskService.GetPathAvailableStatus(path);
        Debug.Log(pathAvailableResult);
        // Only a PENDING path status allows the transition; any other status refuses it.
        if (pathAvailableResult == eAvailableStatus.PENDING) return true;
        return false;
    }

    public override eAvailableStatus OnTryPushTask ()
    {
        if (home == null) return eAvailableStatus.UNAVAILABLE;

        TaskService taskService = uFrameKernel.Container.Resolve<TaskService> ();

        var request = new PathRequestEvent { from = this.gameObject, to = home.gameObject };
        Publish(request);
        var path = request.result;

        var isValid = request.result != null && request.result.IsValid() && !request.result.IsBlocked();
        var pathAvailableResult = taskService.GetPathAvailableStatus(path);
        // When the path is unavailable, shows a red no-path hint and plays the impossible sound.
        // If a blocker sits on the path, it also punches the blocker's scale, highlights the path
        // and points an arrow at the blocker. Every status is returned to the caller as computed.
        if (pathAvailableResult == eAvailableStatus.UNAVAILABLE)
        {
            Publish(new ShowHintCmd { target = this.GetComponent<IHintable>(), overrideHeader = TR._("game.message.nopath"), workerType = GetWorkerType(), showRequire = false, click = true, showDescription = false, showProduce = false, showWillProduce = false, headerColor = new Color(188 / 255f, 11 / 255f, 11 / 255f) });
            SoundManager.GetInstance().PlaySound("impossible_task");
            var blocker = path.GetBlockerObject();
            if (blocker != null)
            {
                iTween.PunchScale(blocker, iTween.Hash("amount", Vector3.one * 0.3f));
                Publish(new ShowErrorPathCmd { path = path });
                Publish(new ShowArrowCmd { target = blocker.GetComponent<IHintable>() });
            }
            return pathAvailableResult;
        }

        return pathAvailableResult;
    }

    /// <summary>
    /// The brain runs the steps in the order queued: unlink, hide and switch to the panda state,
    /// walk to the home, then hand over. The steps use the home from a fresh scene lookup made
    /// here, not the field.
    /// </summary>
    public override void SetupTask (Brain brain)
    {
        PandaHome home = GameObject.FindObjectOfType<PandaHome>();

        brain.PushTask(new CharacterFunctionTask(delegate(CharacterEntity x) {
            Publish(new PathRemoveObjectLinkCmd { target = this.gameObject });
        }));

        brain.PushTask(new CharacterFunctionTask(delegate(CharacterEntity x) {
            (x as WorkerEntity).overrideMovingState = (int)WorkerEntity.eMovingState.PANDA;
            foreach (var sr in spriteRenderers) sr.enabled = false;
            (x as WorkerEntity).animator.SetFloat("is_panda", 1);
        }));

        brain.PushTask(new CharacterTaskMoveTo(home.gameObject, MOVE_TO_MODE.MOVE_TO_POINT));

        brain.PushTask(new CharacterFunctionTask(delegate(CharacterEntity x) {
            // Receive reveals the home's next child; overrideMovingState -1 and is_panda 0 undo
            // the worker changes made before the walk, while this object's sprites stay hidden.
            home.Receive();
                (x as WorkerEntity).overrideMovingState = -1;
            (x as WorkerEntity).animator.SetFloat("is_panda", 0);
        }));
    }

    public override void OnTaskStatus (Task.eTaskStatus taskStatus)
    {
        base.OnTaskStatus (taskStatus);
    }
}
}
