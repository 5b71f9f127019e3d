/*
 * Collectible star taken from a pool and thrown out by DropFrom. After a 0.5 s start delay, it has
 * 8 s to be touched by the pointer within rangeCollect. Otherwise it shrinks and OnHideComplete
 * returns it to StarGeneratorService. Collecting it flies the star through the pointer to the UI
 * element for its type, pushes the reward configured for that type, then shrinks and returns it
 * the same way. A separate check in Update publishes StarCollectedEvent while the input frame is
 * tutorial-position. The star wobbles with a punch rotation whenever punchTimer ticks.
 */
using UnityEngine;
using System.Collections;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    /// <summary>
    /// Empty marker event published from Update while the input frame is tutorial-position.
    /// </summary>
    public class StarCollectedEvent
    {
    }

    public class StarResourceEntity : MapEntity
    {
        public enum eStarType
        {
            /// <summary>
            /// The numeric values index spriteByType, so that array must follow the order SCORE,
            /// SPELL, TIME, DAYTIME.
            /// </summary>
            SCORE, SPELL, TIME,
            DAYTIME
        }

        public eStarType starType = eStarType.TIME;
        public Sprite[] spriteByType;

        /// <summary>
        /// Seconds left to collect. It is set to float.MaxValue once collected, so the expiry
        /// branch cannot fire during the collect animation.
        /// </summary>
        float timeout;

        InputService inputService;

        public float rangeCollect = 1f;

        Timer punchTimer = new Timer(2f);
        bool isCollected;

        int score;
        float levelTime;
        float dayTime;
        float spell;
        /// <summary>
        /// Grace period after a drop. While it runs, OnUpdate only wobbles the star.
        /// </summary>
        float startDelay;

        SpriteRenderer spriteRenderer;

        public override void Awake()
        {
            base.Awake();
            spriteRenderer = GetComponent<SpriteRenderer>();

			// Reward amounts are read once per instance on Awake from the global settings section.
			dayTime =   ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.daytime", 1f);
			score =     ConfigDatabase.instance.GetSection("globalsettings", "global").GetInt("star.score", 1);
			spell =     ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.spell", 1);
			levelTime = ConfigDatabase.instance.GetSection("globalsettings", "global").GetFloat("star.leveltime", 1f);
        }

		public override void KernelLoaded()
		{
			base.KernelLoaded();
			
			inputService = uFrameKernel.Container.Resolve<InputService>();
		}


        public void DropFrom(Vector3 position)
        {
            startDelay = 0.5f;
            spriteRenderer.sprite = spriteByType[(int)starType];
            // Throws left or right with equal odds.
            var dir = Random.Range(0f, 1f) > 0.5f ? -1 : 1;
            var magnitude = Random.Range(0.4f, 0.6f);
            var up = Random.Range(0.5f, 0.8f);
            var rotatedUp = Random.Range(-0.5f, 0.1f);
            transform.position = position;
            transform.localScale = Vector3.one * 0.01f;
            // Three-point arc relative to the start. For example, dir 1, magnitude 0.5, up 0.6 and
            // rotatedUp -0.2 give points (0,0), (0.5,0.6) and (1,-0.2). The star grows from 0.01
            // to 1.3 scale over the same second.
            iTween.MoveTo(gameObject, iTween.Hash("easetype", "easeOutBack", "time", 1f, "path", new[] {transform.position, transform.position + dir*magnitude*Vector3.right + Vector3.up * up, transform.position+dir*magnitude*2*Vector3.right + rotatedUp * Vector3.up}));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one*1.3f, "time", 1f, "easetype", "easeOutBack"));
            timeout = 8f;
        }

        public override void Update()
        {
            base.Update();

            if (timeout > 0f && !isCollected && inputService != null)
            {
                // Outside the tutorial-position frame this check does nothing. Inside it, the
                // event is published on every frame the pointer stays in range, because
                // isCollected is not set here.
                if(inputService.GetCurrentFrame() != "tutorial-position")
                    return;
                
                var pointerPos = inputService.GetPointerPosition();
                if (((Vector2)pointerPos - (Vector2) transform.position).magnitude < rangeCollect)
                {
                    Publish(new StarCollectedEvent());
                }
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The wobble runs independently of the delay and timeout, even while collecting.
            if (punchTimer.Tick())
            {
                iTween.PunchRotation(gameObject, new Vector3(0f, 0f, 20f), 1f);
            }

            if (startDelay > 0f)
            {
                startDelay -= Time.deltaTime;
                return;
            }

            if (timeout > 0f)
            {
                timeout -= Time.deltaTime;
                // Expiry shrinks the star over 0.3 s, and OnHideComplete then returns it to the
                // pool.
                if (timeout <= 0f)
                {
                    iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one*0.001f, "time", 0.3f, "oncomplete", "OnHideComplete"));
                }
                else
                {
                    if (!isCollected && inputService != null)
                    {
                        var pointerPos = inputService.GetPointerPosition();

                        if (((Vector2)pointerPos-(Vector2)transform.position).magnitude < rangeCollect)
                        {
                            // The huge timeout keeps the countdown from reaching zero while the
                            // collect animation runs.
                            timeout = float.MaxValue;
                            Collect();
                        }
                    }
                }
            }
        }

        public void Collect()
        {
            isCollected = true;
            SoundManager.GetInstance().PlaySound("spell_star_whoosh");
            StartCoroutine(_Collect());
        }

        /// <summary>
        /// Chooses the UI element matching starType, then flies there. The path's end point is
        /// cmd.result, read right after Publish.
        /// </summary>
        IEnumerator _Collect()
        {
            var cmd = new GetUIPositionCmd();

            switch (starType)
            {
                case eStarType.DAYTIME:
                    cmd.elementType = GetUIPositionCmd.eElementType.DAYTIME;
                    break;
                case eStarType.SCORE:
                    cmd.elementType = GetUIPositionCmd.eElementType.SCORE;
                    break;
                case eStarType.SPELL:
                    cmd.elementType = GetUIPositionCmd.eElementType.SPELL;
                    break;
                case eStarType.TIME:
                    cmd.elementType = GetUIPositionCmd.eElementType.LEVELTIME;
                    break;
            }

            Publish(cmd);

            // The path runs from the star through the current pointer position to the UI element
            // over 1.3 s, with CollectComplete called at the end.
            iTween.MoveTo(gameObject, iTween.Hash("easetype", "easeOutBack", "path", new[] { transform.position, inputService.GetPointerPosition(), cmd.result }, "oncomplete", "CollectComplete", "time", 1.3f));
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 0.1f, "delay", 0.3f));
            // The reward is pushed 0.7 s in, before the 1.3 s flight ends.
            yield return new WaitForSeconds(0.7f);

            PunchValue();

            yield return null;
        }

        /// <summary>
        /// Publishes the reward for starType. DAYTIME, SCORE and TIME use commands, while SPELL
        /// uses PushPointsEvent with the spell amount.
        /// </summary>
        public void PunchValue()
        {
            
            switch (starType)
            {
                case eStarType.DAYTIME:
                    {
                        var pushCmd = new PushDayTimeCmd();
                        pushCmd.time = dayTime;
                        Publish(pushCmd);
                    }
                    break;
                case eStarType.SCORE:
                    {
                        var pushCmd = new PushScoreCmd();
                        pushCmd.score = score;
                        Publish(pushCmd);
                    }
                    break;
                case eStarType.SPELL:
                    {
                        var pushEvent = new PushPointsEvent();
                        pushEvent.points = spell;
                        Publish(pushEvent);
                    }
                    break;
                case eStarType.TIME:
                    {
                        var pushCmd = new PushLevelTimeCmd();
                        pushCmd.time = levelTime;
                        Publish(pushCmd);
                    }
                    break;
            }

        }

        public void CollectComplete()
        {
            // Shrinks the star to 0.001 over 0.3 s before handing it back to the generator.
            iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one*0.001f, "time",0.3f, "oncomplete", "OnHideComplete"));
        }

        public void OnHideComplete()
        {
            uFrame.Kernel.uFrameKernel.Container.Resolve<StarGeneratorService>().ReturnStar(this);

        }

        /// <summary>
        /// Resets the collect flag, visibility and scale for reuse. timeout is not set here;
        /// DropFrom sets it to 8.
        /// </summary>
        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            isCollected = false;
            gameObject.SetActive(true);
            transform.localScale = Vector3.one;
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            gameObject.SetActive(false);
            // timeout is left at 10 on release, and a later DropFrom overwrites it with 8.
            timeout = 10f;
        }
    }
}
