/*
 * Fires the Animator's play trigger at random intervals. Each countdown is drawn between minTime
 * and maxTime; when it reaches zero, a new one is drawn and the trigger fires. If currentTime is
 * set to zero or below, the countdown stops for good.
 */
using System;
using UnityEngine;

namespace GartaLin.Components {
    public class UIAnimal : MonoBehaviour {
        private Animator _cachedAnimator;
        public float currentTime = 0f;
        public float minTime = 2f;
        public float maxTime = 5f;

        public void Awake() {
            _cachedAnimator = GetComponent<Animator>();
            ResetTime();
        }

        void ResetTime() {
            currentTime = UnityEngine.Random.Range(minTime, maxTime);
        }

        public void Update() {
            if (currentTime > 0f) {
                currentTime -= UnityEngine.Time.deltaTime;
                if (currentTime <= 0f) {
                    ResetTime();
                    _cachedAnimator.SetTrigger("play");
                }
            }
        }
    }
}
