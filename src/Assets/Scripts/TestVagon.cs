/*
 * Holds two groups of scene objects that callers switch on with SetAlicia or SetWorker. StartRun
 * sends this object toward target through its Mover3D, and IsNeedUpdate always reports true.
 */
using GartaLin.Interfaces;
using uFrame.Kernel;
using UniRx;
using UnityEngine;
using GartaLin.Services;
using GartaLin.Classes;

namespace GartaLin.Components {
    public class TestVagon : MapEntity {
        public GameObject[] alicia;
        public GameObject[] worker;
        public GameObject target;

        private bool isOnRoad = false;

        public void SetAlicia() {
            foreach (var o in alicia) {
                o.SetActive(true);
            }
        }

        public void SetWorker() {
            foreach (var o in worker) {
                o.SetActive(true);
            }
        }

        public void StartRun() {
            var mover = GetComponent<Mover3D>();
            // Needs a Mover3D on this same GameObject, because the mover is looked up here at call
            // time rather than cached.
            mover.MoveTo(target, 0, true);
        }

        public override bool IsNeedUpdate() {
            return true;
        }
    }
}
