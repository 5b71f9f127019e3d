/*
 * Shows a trader's exchange as icons on one of two flags: one required resource uses the small
 * flag, two use the big flag, and other counts hide both. Each sprite is chosen by the resource
 * type's position in a fixed three-type list. resourceSprites must therefore hold exactly three
 * sprites, in that order.
 */
using System;
using UnityEngine;
using GartaLin.Utils;
using System.Collections.Generic;
public class TraderFlagComponent : MonoBehaviour
{
    public Sprite[] resourceSprites;
    public GameObject bigFlag;
    public GameObject smallFlag;
    /// <summary>
    /// Index into resourceSprites: FOOD 0, MATERIALS 1, GOLD 2.
    /// </summary>
    List<GartaLin.Resource.eType> typesRequare = new List<GartaLin.Resource.eType>{GartaLin.Resource.eType.FOOD, GartaLin.Resource.eType.MATERIALS, GartaLin.Resource.eType.GOLD};
    public void Awake()
    {
        bigFlag.SetActive(false);
        smallFlag.SetActive(false);
    }

    public void SetupFlag(GartaLin.Resource[] requare, GartaLin.Resource[] produce)
    {
        // Missing flags, a wrong sprite count or an empty list returns without changing either
        // flag.
        if(bigFlag==null || smallFlag == null ||resourceSprites == null || resourceSprites.Length!=3 || requare == null || produce == null || requare.Length==0 || produce.Length==0)return;
        
        switch(requare.Length)
        {
            case 1:
                smallFlag.SetActive(true);

                // The flag needs children named requare_0 and produce_0. Only the first produce
                // entry is ever shown.
                var requareOne = smallFlag.transform.FindChild("requare_0").GetComponent<SpriteRenderer>();
                var produceOne = smallFlag.transform.FindChild("produce_0").GetComponent<SpriteRenderer>();

                requareOne.sprite = resourceSprites[typesRequare.IndexOf(requare[0].Type)];
                produceOne.sprite = resourceSprites[typesRequare.IndexOf(produce[0].Type)];
                break;
            case 2:
                bigFlag.SetActive(true);
                var requareTwo_0 = bigFlag.transform.FindChild("requare_0").GetComponent<SpriteRenderer>();
                var requareTwo_1 = bigFlag.transform.FindChild("requare_1").GetComponent<SpriteRenderer>();
                var produceTwo = bigFlag.transform.FindChild("produce_0").GetComponent<SpriteRenderer>();

                requareTwo_0.sprite = resourceSprites[typesRequare.IndexOf(requare[0].Type)];
                requareTwo_1.sprite = resourceSprites[typesRequare.IndexOf(requare[1].Type)];
                produceTwo.sprite = resourceSprites[typesRequare.IndexOf(produce[0].Type)];
                break;
            default:
                // Three or more requirements fit neither flag, so both flags are hidden.
                bigFlag.SetActive(false);
                smallFlag.SetActive(false);
                break;
        }
    }
}
