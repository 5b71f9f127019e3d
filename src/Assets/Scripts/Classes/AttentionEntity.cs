/*
 * Pooled marker entity tied to an IHintable. Fetching it from the pool shows its GameObject and
 * releasing it hides it. SetTarget stores the target and moves the marker to the target's
 * progress-bar position once; the marker does not follow the target afterwards.
 */
using UnityEngine;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using GartaLin.Utils;
using uFrame.IOC;
using System;
using UniRx;
using Object = UnityEngine.Object;
using Time = UnityEngine.Time;
using GartaLin.Interfaces;
using UnityEngine.SceneManagement;

namespace GartaLin.Classes
{
    public class AttentionEntity : Entity
    {
        public IHintable target;

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            gameObject.SetActive(false);
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            gameObject.SetActive(true);
        }

        public void SetTarget(IHintable target)
        {
            this.target = target;
            transform.position = target.GetProgressBarPosition();
        }

    }
}
