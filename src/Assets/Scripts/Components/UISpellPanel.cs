/*
 * The spell bar UI. A fill image shows accumulated spell points, and a row of UISpellSlot medals,
 * each bound to a spell type, shows whether that spell is unavailable, ready or running. Almost
 * all behaviour comes from kernel events subscribed in Awake. Clicks become StartSpellCmd, spell
 * start and stop events switch slot states and effects, and point events move the fill and place
 * the medals along it. Update animates the highlight flash and the running spells' fill using
 * SpellService.
 */
using System;
using uFrame.Kernel;
using GartaLin.Classes;
using GartaLin.Services;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Random = UnityEngine.Random;

namespace GartaLin.Components
{
    public class UISpellPanel : uFrameComponent
    {
        public static UISpellPanel instance;
        /// <summary>
        /// Chooses the axis along which AlignMedal places the medals.
        /// </summary>
        public enum eSpellPanelMode
        {
            VERTICAL,
            HORIZONTAL
        }

        public eSpellPanelMode workingMode = eSpellPanelMode.HORIZONTAL;


        public Image fillImage;
        public UISpellSlot[] slots;
        public Sprite[] OnSprites;
        public Sprite[] OffSprites;

        SpellService _spellService;
        Material _highlightMaterial;
        float _highlightValue;


        public SpellService spellService
        {
            get
            {
                // Resolved lazily, so the kernel container is queried on first use and the result
                // is cached.
                if (_spellService == null)
                {
                    _spellService = uFrameKernel.Container.Resolve<SpellService>();
                }
                return _spellService;
            }
        }

        public Sprite GetSpellSprite(eSpellType spellType)
        {
            // Matches sprites named after the lowercase spell type plus "_on", and returns null
            // when none matches.
            return OnSprites.Where(x => x.name == spellType.ToString().ToLower() + "_on").FirstOrDefault();
        }

		public void Awake()
		{
			// The "_Highlight" shader property on the fill image's material starts at zero, and
			// Punch and Update animate it.
			_highlightMaterial = fillImage.material;
			_highlightMaterial.SetFloat("_Highlight", 0f);
			_highlightValue = 0f;
			instance = this;

            this.OnEvent<UISpellSlotClickedEvent>().Subscribe(x =>
            {
                // Clicks on slots that are not AVAILABLE, including running ones, are ignored.
                if (slots[x.slotIdx].state == UISpellSlot.eState.AVAILABLE)
                {
                    TryClick(x.slotIdx);
                }
            });

            this.OnEvent<OnSpellStartedEvent>().Subscribe(x =>
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i].spellType == x.spellType)
                    {
                        slots[i].SetState(UISpellSlot.eState.RUNNING);

                        // Both effects are registered with the slot as owner at its first child's
                        // position, so one StopFxCmd for that owner can end them when the spell
                        // stops.
                        Publish(new PlayFXCmd() { fxName = "fx-icon", owner = slots[i], position = slots[i].transform.GetChild(0).position, timeout = 0});                       
                        Publish(new PlayFXCmd() { fxName = "fx-icon-loop", owner = slots[i], position = slots[i].transform.GetChild(0).position, timeout = 0});                       
                    }
                }
            });

            this.OnEvent<PushPointsEvent>().Subscribe(x =>
            {
                Punch();                
                Publish(new PlayFXCmd() { fxName = "fx-spell-punch", position = fillImage.transform.position, timeout = 0 });
            });

            this.OnEvent<OnSpellStoppedEvent>().Subscribe(x =>
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    // On stop, the slot returns to AVAILABLE with a full icon if the service still
                    // allows the spell, otherwise to UNAVAILABLE with an empty icon. Either way
                    // its effects are stopped.
                    if (slots[i].spellType == x.spellType && spellService.IsAvalible(x.spellType))
                    {
                        slots[i].SetState(UISpellSlot.eState.AVAILABLE);

                        slots[i].active.fillAmount = 1;

                        var stopFxCmd = new StopFxCmd();
                        stopFxCmd.owner = slots[i];
                        Publish(stopFxCmd);

                    }
                    else if (slots[i].spellType == x.spellType && !spellService.IsAvalible(x.spellType))
                    {
                        slots[i].SetState(UISpellSlot.eState.UNAVAILABLE);

                        slots[i].active.fillAmount = 0;

                        var stopFxCmd = new StopFxCmd();
                        stopFxCmd.owner = slots[i];
                        Publish(stopFxCmd);
                    }
                }
            });

            this.OnEvent<GetUIPositionCmd>().Subscribe(x =>
            {
                if (x.elementType == GetUIPositionCmd.eElementType.SPELL)
                {
                    // Answers position queries for the spell element by writing into the command
                    // object. Other element types are ignored here.
                    x.result = fillImage.transform.position;
                }
            });

            this.OnEvent<SpellPointsChanged>().Subscribe(changed =>
            {
                fillImage.fillAmount = changed.points / SpellService.pointsMax;
            });

            this.OnEvent<UISpellSlotSetActiveEvent>().Subscribe(mEvent =>
            {
                if (slots.Length > mEvent.index)
                {
                    // isActive true empties the icon and marks the slot UNAVAILABLE. isActive
                    // false fills it, marks it AVAILABLE and plays the ready sound. A running slot
                    // keeps its state and only its fill changes. Indexes out of range are ignored.
                    slots[mEvent.index].active.fillAmount = mEvent.isActive ? 0 : 1;
                    if (slots[mEvent.index].state != UISpellSlot.eState.RUNNING)
                    {
                        slots[mEvent.index].SetState(mEvent.isActive ? UISpellSlot.eState.UNAVAILABLE : UISpellSlot.eState.AVAILABLE);

                        if (!mEvent.isActive)
                        {
                            SoundManager.GetInstance().PlaySound("bonus_ready");
                        }
                    }                    
                }
            });

            this.OnEvent<UISpellSlotPositionChange>().Subscribe(change =>
            {
                if (slots.Length > change.index)
                {
                    // Places the medal at the point along the bar that matches its point value,
                    // then rebinds the slot's spell type and sprites. The "_off" and "_on" sprites
                    // must exist, because ToArray()[0] throws when nothing matches.
                    var progress = change.points / SpellService.pointsMax;
                    AlignMedal(slots[change.index].GetComponent<RectTransform>(), fillImage.rectTransform.anchoredPosition,
                        fillImage.rectTransform.sizeDelta, progress);
                    slots[change.index].spellType = change.type;
                    slots[change.index].inactive.sprite = OffSprites.Where(x => x.name == change.type.ToString().ToLower() + "_off").ToArray()[0];
                    slots[change.index].active.sprite = OnSprites.Where(x => x.name == change.type.ToString().ToLower() + "_on").ToArray()[0];

                    slots[change.index].active.fillAmount = 0f;
                    
                }
            });

            this.OnEvent<UISpellSloDisableEvent>().Subscribe(mEvent =>
            {
                // Unlike the other slot events, this index is not range-checked.
                slots[mEvent.index].gameObject.SetActive(mEvent.isActive);
            });

            this.OnEvent<UISpellPanelHideEvent>().Subscribe(x =>
            {
                // Hides or shows the whole slot container, which is the parent of the first slot.
                slots[0].transform.parent.gameObject.SetActive(!x.hide);
            });

            fillImage.fillAmount = 0;
        }

        public void Punch()
        {
            // Sets the flash strength, which Update then decays.
            _highlightValue = 0.3f;
        }

        void AlignMedal(RectTransform medal, Vector2 anchoredPosition, Vector2 sizeDelta, float progress)
        {
            Vector2 pos = medal.anchoredPosition;

            if (workingMode == eSpellPanelMode.HORIZONTAL)
            {
                // Horizontal example: a bar anchoredPosition.x of 200, a width of 400 and a
                // progress of 0.5 give pos.x = -(200 - 200) = 0. A progress of 1 gives 200.
                pos.x = -(anchoredPosition.x - (sizeDelta.x * progress));
                medal.anchoredPosition = pos;
            }
            else
            {
                pos = medal.anchoredPosition;
                // Vertical example: a height of 300, an anchoredPosition.y of -150 and a progress
                // of 0.5 give y = 150 - 150 = 0.
                pos.y = sizeDelta.y * progress + anchoredPosition.y;
                medal.anchoredPosition = pos;
            }
        }

        public void TryClick(int slotIdx)
        {
            Publish(new StartSpellCmd
            {
                spellType = slots[slotIdx].spellType,
                index = slotIdx
            });
        }

        public void Update()
        {
            // Nothing runs until the kernel is loaded, because the spellService getter resolves
            // through the kernel container.
            if (!uFrameKernel.IsKernelLoaded) return;

            if (_highlightValue > 0)
            {
                // Each frame moves the value a deltaTime fraction toward zero, so at 60 fps it
                // loses about 1.7% per frame. Below 0.01 it snaps to 0, and the shader still
                // receives that final zero.
                _highlightValue = Mathf.Lerp(_highlightValue, 0, Time.deltaTime);
                if (_highlightValue < 0.01f) _highlightValue = 0;
                _highlightMaterial.SetFloat("_Highlight", _highlightValue);
            }

            for (int i = 0; i < slots.Length; i++)
            {
                var percent = spellService.GetRunningSpellPercent(slots[i].spellType);

                // A negative percent leaves the slot's fill as the events last set it.
                if(percent < 0) continue;

                // Values of 0.05 or less draw as empty, so 0.04 shows 0 while 0.3 shows 0.3.
                if (percent > 0.05f)
                {
                    slots[i].active.fillAmount = percent;
                }
                else
                {
                    slots[i].active.fillAmount = 0f;
                }
            }
        }
    }
}
