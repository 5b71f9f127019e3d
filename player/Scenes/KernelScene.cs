/*
 * Builds the kernel scene: a uFrame kernel object with a child "Services" object that carries the
 * input, level settings and score services.
 */
using GartaLin;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace Player
{
    /// <summary>"kernel": the uFrame kernel with the services of the menus.</summary>
    public static class KernelScene
    {
        public static void Build()
        {
            var kernel = Player.Build.Object<uFrameKernel>("Kernel");
            var services = Player.Build.Object("Services", kernel.transform);
            services.AddComponent<InputService>();
            services.AddComponent<LevelSettingsService>();
            services.AddComponent<ScoreService>();
        }
    }
}
