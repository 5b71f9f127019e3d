using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Объект, вокруг которого рисуется контур доступности.
    /// </summary>
    public interface IOutlineHintable
    {
        eHintType GetHintType();
        float GetHintScale();
        Vector3 GetOutlineHintPosition();
        eAvailableStatus IsOutlineAvailable();
    }

    /// <summary>
    /// Ресурс на карте, который забирают рабочие.
    /// </summary>
    public interface IResource
    {
    }
}
