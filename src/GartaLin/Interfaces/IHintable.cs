using GartaLin.Classes;
using UnityEngine;

namespace GartaLin.Interfaces
{
    /// <summary>
    /// Объект с подсказкой: заголовок, описание, что нужно и что дает; место для полосок и стрелок.
    /// </summary>
    public interface IHintable
    {
        string GetHeader();
        string GetDescription();
        Vector3 GetHintPosition();
        Vector3 GetProgressBarPosition();
        Resource[] GetRequire();
        Resource[] GetProduce();
        Resource[] GetWillProduce();
        Resource[] GetStack();
        string GetRequireString();
        string GetProduceString();
        string GetWillProduceString();
        string GetStackString();
        WorkerEntity.eWorkerType GetWorkerType();
    }
}
