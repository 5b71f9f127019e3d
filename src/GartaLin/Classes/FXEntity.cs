/*
 * Controls every ParticleSystem on the object and its children, including inactive ones, found
 * once in Awake. This lets a pooled effect be started, stopped and polled.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Эффект из пула FXService: частицы объекта и его детей.
    /// </summary>
    public class FXEntity : Entity
    {
        public Entity owner;
        public bool stopFlag;

        private ParticleSystem[] systems;

        public override void Awake()
        {
            base.Awake();
            systems = GetComponentsInChildren<ParticleSystem>(true);
        }

        /// <summary>
        /// Clears stopFlag and owner each time the effect is taken from the pool, so nothing from
        /// an earlier use carries over.
        /// </summary>
        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            stopFlag = false;
            owner = null;
        }

        public void StartEmission()
        {
            foreach (var system in systems)
            {
                var emission = system.emission;
                emission.enabled = true;
                system.Play(true);
            }
        }

        public void StopEmission()
        {
            foreach (var system in systems)
            {
                var emission = system.emission;
                emission.enabled = false;
                system.Stop(true);
            }
        }

        /// <summary>
        /// True only if some system both has emission enabled and is playing; IsPlaying below
        /// ignores the emission flag. With no particle systems, both return false.
        /// </summary>
        public bool IsEmissionEnabled()
        {
            foreach (var system in systems)
            {
                if (system.emission.enabled && system.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsPlaying()
        {
            foreach (var system in systems)
            {
                if (system.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
