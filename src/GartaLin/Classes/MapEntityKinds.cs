using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Здание, которое само производит ресурсы.
    /// </summary>
    public class ProducingBuilding : BaseBuilding
    {
    }

    /// <summary>
    /// Объект карты, который ходит сам (Mover).
    /// </summary>
    public class CharacterMapEntity : ResourceMapEntity
    {
        public Mover mover;

        public override void Awake()
        {
            base.Awake();
            // Reuses the Mover on the object or adds one.
            mover = GetComponent<Mover>();
            if (mover == null) mover = gameObject.AddComponent<Mover>();
        }
    }

    /// <summary>
    /// Сценка в конце уровня: LevelRuleController ждет RunSceneFinal перед итогами.
    /// </summary>
    public class Cutscene : MonoBehaviour
    {
        public virtual System.Collections.IEnumerator RunSceneFinal()
        {
            // The default scene ends at once, so the caller goes on without delay.
            yield break;
        }
    }
}
