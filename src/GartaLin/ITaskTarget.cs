/*
 * Declares what a worker task needs from its target. This covers the object and its guid, where to
 * put the marker and progress bar, and the worker type and count. It also covers the resources
 * required and produced, checks on whether work or ordering is allowed, and callbacks for task
 * status, animator events and brain setup.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin
{
    /// <summary>
    /// Цель задачи рабочих.
    /// </summary>
    public interface ITaskTarget
    {
        GameObject GetGameObject();
        string GetGuid();
        Vector3 GetPosition();
        Vector3 GetTaskMarkerPosition();
        Vector3 GetProgressBarPosition();
        WorkerEntity.eWorkerType GetWorkerType();
        int GetWorkerCount();
        float GetInteractCount();
        Resource[] GetRequire();
        Resource[] GetProduce();
        bool IsWorkAvailable();
        bool IsWorkAvailableForBot();
        bool CanOrderTask();
        bool CanTransiteToPending();
        eAvailableStatus OnTryPushTask();
        void OnTaskStatus(Task.eTaskStatus taskStatus);
        void OnWorkerAnimatorEvent(string ev);
        void SetupTask(Brain brain);
    }
}
