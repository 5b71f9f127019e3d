/*
 * Trader NPC that stays active when interacted with. Once config is loaded, it shows its trade on
 * an optional flag. When its task starts running, it cross-fades to a chosen animation.
 */
using UnityEngine;
using GartaLin.Classes.CharacterActions;


public class TraderEntity : GartaLin.Classes.NPCCharacterEntity 
{
    public string interactAnimationName;
    public TraderFlagComponent flagComponent;

    public override void Awake ()
    {
        disableOnInteract = false;
        
        base.Awake ();
    }

    public override void LoadConfig ()
    {
        base.LoadConfig ();

        if(flagComponent!=null)
        {
            // The flag is filled from require and produce only after base.LoadConfig has run.
            flagComponent.SetupFlag(require, produce);
        }
    }

    public override void OnTaskStatus (GartaLin.Task.eTaskStatus taskStatus)
    {
        if(taskStatus == GartaLin.Task.eTaskStatus.RUNNING && !string.IsNullOrEmpty(interactAnimationName))
        {
            // A zero transition time makes the animation switch immediately.
            animator.CrossFade(interactAnimationName, 0);
        }

        base.OnTaskStatus (taskStatus);
    }
}
