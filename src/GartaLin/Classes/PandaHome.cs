/*
 * Hides each child of the home on Awake and reveals them one at a time in child order as Receive
 * is called; calls beyond the child count only raise the counter.
 */
using UnityEngine;
using GartaLin.Services;

namespace GartaLin.Classes
{
public class PandaHome : ResourceMapEntity
{
    int currentCount = 0;
    Transform[] childs;

    public override void Awake()
    {
        base.Awake();
        childs = new Transform[transform.childCount];
        for (int i = 0; i < childs.Length; i++) 
        {
            childs[i] = transform.GetChild(i);
            childs[i].gameObject.SetActive(false);
        }
    }

    public void Receive()
    {
        if (childs.Length > currentCount) childs[currentCount].gameObject.SetActive(true);
        currentCount ++;
    }
}
}
