/*
 * Drives the tutorial highlight. ShowHoleCmd sets the black screen's target alpha to darkness and
 * places the hole over an object, or over a fixed point when no object is given. HideHoleCmd sets
 * the target alpha to zero and hides the hole.
 */
using Assets.Game.Classes;
using uFrame.Kernel;
using UniRx;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowHoleCmd
    {
        public Vector3 position;
        public GameObject obj;
    }

    public class HideHoleCmd
    {
    }

    /// <summary>
    /// Обучение: затемнение экрана (TutorialBlackScreen) с просветом hole над объектом или точкой.
    /// </summary>
    public class HoleService : SystemServiceMonoBehavior
    {
        public TutorialBlackScreen blackScreen;
        public Transform hole;
        public float darkness = 0.7f;

        public override void Setup()
        {
            base.Setup();
            hole.gameObject.SetActive(false);
            this.OnEvent<ShowHoleCmd>().Subscribe(x =>
            {
                blackScreen.TargetAlpha = darkness;
                // The object's position wins over position. It is read once, so the hole does not
                // follow an object that moves later.
                hole.position = x.obj != null ? x.obj.transform.position : x.position;
                hole.gameObject.SetActive(true);
            });
            this.OnEvent<HideHoleCmd>().Subscribe(x =>
            {
                blackScreen.TargetAlpha = 0f;
                hole.gameObject.SetActive(false);
            });
        }
    }
}
