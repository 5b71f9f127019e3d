/*
 * Keeps the on-screen resource slots in step with game events. Awake adds a UIResourceSlot to
 * every child, gives it the resource type of its child index, hides the two last slots and
 * subscribes handlers. The level config can turn on one or two of those extra slots and swap the
 * normal layout for the plus1 or plus2 one. Count changes update slot text. Added resources flash
 * the default color, removed or maxed resources flash red, and the FX event runs emission on every
 * slot for three seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using uFrame.Kernel;
using GartaLin.Services;
using GartaLin.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin
{
    public class UIResourceManager : UIEntity
    {
        public GameObject normal;
        public GameObject plus1;
        public GameObject plus2;

        // автогенерится в коде перечень слотов
        UIResourceSlot[] uiSlots;

        public override void Awake()
        {
            plus1.gameObject.SetActive(false);
            plus2.gameObject.SetActive(false);

            uiSlots = new UIResourceSlot[transform.childCount];

            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i] =
                    transform.GetChild(i).gameObject.AddComponent<UIResourceSlot>();
                // Child i gets enum value i, so the child order must follow Resource.eType. For
                // example, the third child gets value 2.
                uiSlots[i].rType = (Resource.eType) i;
            }

            //дефолтные плюсики выключены
            uiSlots[uiSlots.Length - 1].gameObject.SetActive(false);
            // The last two children are the extra slots, so at least two children are required.
            uiSlots[uiSlots.Length - 2].gameObject.SetActive(false);

            this.OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(OnLevelSettingsLoaded);
            this.OnEvent<EventResourcesChanged>().Subscribe(OnResourceChanged);
            this.OnEvent<EventMaxResourcesReached>().Subscribe(OnResourcesMaxReached);

            this.OnEvent<UIResourceManagerShowFXEvent>().Subscribe(mevent =>
            {
                ShowFx();
            });

            this.OnEvent<PushResourcesCmd>().Subscribe(x =>
           {
               foreach (var t in x.resources)
               {
                   // FindIndex gives the first slot with that type, or -1 when there is none. Only
                   // positive counts cause a flash.
                   var idx = Array.FindIndex(uiSlots, s => s.rType == t.Type);
                   if (idx > -1 && idx < uiSlots.Length && t.Count > 0)
                   {
                       uiSlots[idx].PunchColor(uiSlots[idx].defaultColor);
                  }
               }
            });

            this.OnEvent<PopResourcesCmd>().Subscribe(x =>
            {
                foreach (var t in x.resources)
                {
                    var idx = Array.FindIndex(uiSlots, s => s.rType == t.Type);
                    if (idx > -1 && idx < uiSlots.Length && t.Count > 0)
                    {
                        // Removal flashes red, while pushes above flash the slot's own default
                        // color.
                        uiSlots[idx].PunchColor(Color.red);
                    }
                }
            });
        }

        // переопределение ресурсов по конфигу
        public void OnLevelSettingsLoaded(LevelSettingsServiceLoadedEvent e)
        {
            // Reads a comma-separated list of extra resource names. The default empty string
            // yields no names and leaves the slots unchanged.
            var str =
                uFrameKernel.Container.Resolve<LevelSettingsService>().levelConfig.GetString("additionalresource", string.Empty);

            // For " a, ,b " the split keeps " ", which becomes empty after Trim and is dropped,
            // giving ["a", "b"].
            var names = str.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).
                Select(x => x.Trim()).
                Where(x => !string.IsNullOrEmpty(x)).
                ToList();

            // One name retypes the second-to-last slot. Two names retype both extra slots. Any
            // other count leaves everything as Awake set it.
            if (names.Count == 1)
            {
                normal.SetActive(false);
                plus1.SetActive(true);

                // Enum.Parse ignores case and throws for a name that is not a Resource.eType. The
                // icon path uses the name exactly as written in the config.
                uiSlots[uiSlots.Length - 2].rType =
                    (Resource.eType) Enum.Parse(typeof (Resource.eType), names[0], true);
                uiSlots[uiSlots.Length - 2].transform.FindChild("Image").GetComponent<Image>().sprite =
                    SpriteDatabase.GetSprite("Icons/SimpleResources/" + names[0]);
                uiSlots[uiSlots.Length - 2].gameObject.SetActive(true);
            }
            else if (names.Count == 2)
            {
                normal.SetActive(false);
                plus2.SetActive(true);

                uiSlots[uiSlots.Length - 2].rType =
                    (Resource.eType) Enum.Parse(typeof (Resource.eType), names[0], true);
                uiSlots[uiSlots.Length - 2].transform.FindChild("Image").GetComponent<Image>().sprite =
                    SpriteDatabase.GetSprite("Icons/SimpleResources/" + names[0]);
                uiSlots[uiSlots.Length - 2].gameObject.SetActive(true);

                uiSlots[uiSlots.Length - 1].rType =
                    (Resource.eType) Enum.Parse(typeof (Resource.eType), names[1], true);
                uiSlots[uiSlots.Length - 1].transform.FindChild("Image").GetComponent<Image>().sprite =
                    SpriteDatabase.GetSprite("Icons/SimpleResources/" + names[1]);
                uiSlots[uiSlots.Length - 1].gameObject.SetActive(true);
            }
        }

        public void OnResourcesMaxReached(EventMaxResourcesReached e)
        {
            for (int i = 0; i < uiSlots.Length; i++)
            {
                // Only the first slot with the matching type flashes.
                if (uiSlots[i].rType == e.type)
                {
                    uiSlots[i].PunchColor(Color.red);
                    break;
                }
            }
        }

        //измение количества ресурсов
        public void OnResourceChanged(EventResourcesChanged e)
        {
            for (int i = 0; i < uiSlots.Length; i++)
            {
                // Only the first slot with the matching type shows the new count.
                if (uiSlots[i].rType == e.Type)
                {
                    uiSlots[i].SetText(e.Count.ToString());
                    break;
                }
            }
        }

        // просто эфект
        public void ShowFx()
        {
            // Each call starts its own coroutine.
            StartCoroutine(FXPlaying());
        }

        private IEnumerator FXPlaying()
        {
            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i].StartEmission();
            }

            // Emission runs for three seconds before every slot is stopped.
            yield return new WaitForSeconds(3f);

            for (int i = 0; i < uiSlots.Length; i++)
            {
                uiSlots[i].StopEmission();
            }
        }
    }
}
