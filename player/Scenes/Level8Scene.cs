using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level8", nightfall in the village: the level's PlayMaker machines, moved by the events the map
    /// objects send. Dusk falls at the start; the evening bell rings (a sound, a flash) and brings the
    /// night, when fireflies and a lit window come out; a villager who stands on the road to the shed
    /// takes a gift of berries and walks home, then the shed's roof goes and its chest can be opened,
    /// whose lid dissolves while a worker opens it. An oak sways in the wind, lightning blinks.
    /// </summary>
    public static class Level8Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(8);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            var p2 = level.Point("p2", 6, 0, p1);
            var p3 = level.Point("p3", 9, 0, p2);
            var p4 = level.Point("p4", 12, 0, p3);
            var yard = level.Point("yard", 9, 3, p3);

            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);

            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");

            var night = Player.Build.Object<NightEntity>("night", level.root);
            // The dusk state calls Setup1 as soon as the machine starts.
            Fsm(night, "dusk", new CallMethod { behaviour = { Value = night }, methodName = { Value = "Setup1" } });
            Player.Build.Object<LightBlinkSupport>("lightning", level.root);

            var oak = Player.Build.Object("oak", level.root, 1, 2.5f).AddComponent<Tree>();
            LevelBuilder.Sprite(oak, "map/oak");
            oak.scaleAmount = 1.2f;
            oak.rndScaleAmount = 0.2f;
            oak.rndColorAmount = 0.1f;
            oak.isRndFlip = true;

            var group = Player.Build.Object<ResourceGroupEntity>("night-lights", level.root);
            Player.Build.Object<SpriteRenderer>("fireflies", group.transform).sprite = Player.Build.Sprite("map/fireflies");
            var window = Player.Build.Object<SpriteRenderer>("lit-window", group.transform);
            window.sprite = Player.Build.Sprite("map/lit-window");
            window.transform.position = new Vector3(-2, 0.5f, 0);
            // The fireflies and window stay inactive, and so out of `look`, until the bell's night
            // state shows the group.
            group.gameObject.SetActive(false);

            var bell = level.Entity<ResourceMapEntity>("bell", "bell", 6, 1.5f, 0, -1.2f);
            LevelBuilder.Sprite(bell, "map/bell");
            // The bell stays in the scene after its task, with its machine now in the night state.
            bell.deactivateOnFinished = false;
            var bellFsm = Fsm(bell, "quiet");
            bellFsm.AddState("ringing",
                new FSM_PlaySound { go = { Value = bell.gameObject }, soundName = { Value = "bonus_ready" } },
                new FSM_PlayFXByTime { go = { Value = bell.gameObject }, time = { Value = 0.5f }, fxName = { Value = "fx-flash-big" } });
            bellFsm.AddState("night",
                new CallMethod { behaviour = { Value = night }, methodName = { Value = "Setup2" } },
                new CallMethod { behaviour = { Value = group }, methodName = { Value = "Show" } });
            // Starting work on the bell rings it; when that work finishes, night falls.
            bellFsm.AddTransition("quiet", "TASK_RUNNING", "ringing");
            bellFsm.AddTransition("ringing", "ON_RESOURCE_TASK_FINISHED", "night");

            var chest = level.Entity<ResourceMapEntity>("chest", "chest", 12, -1.2f, 0, 1.2f);
            LevelBuilder.Sprite(chest, "map/chest");
            // The chest cannot be used until the villager's home state enables it.
            chest.isEnabled = false;
            var lid = Player.Build.Object<SpriteRenderer>("chest-lid", chest.transform);
            lid.sprite = Player.Build.Sprite("map/chest-lid");
            var chestFsm = Fsm(chest, "closed");
            // The lid dissolves over a second at most, beginning within half a second.
            chestFsm.AddState("opening", new FSM_RemoveRoofByTime { fsmGameObject = { Value = lid.gameObject }, maxWaitTimeout = { Value = 0.5f }, maxTimeout = { Value = 1 } });
            chestFsm.AddTransition("closed", "TASK_RUNNING", "opening");

            var roof = Player.Build.Object<RoofEntity>("shed-roof", level.root);
            roof.transform.position = new Vector3(12, -0.5f, 0);
            Player.Build.Object<SpriteRenderer>("roof", roof.transform).sprite = Player.Build.Sprite("map/shed-roof");

            var villager = level.Entity<ResourceMapEntity>("villager", "shed-villager", 10.5f, 0.6f, -1.5f, -0.6f);
            LevelBuilder.Sprite(villager, "characters/villager");
            villager.gameObject.AddComponent<Mover>();
            villager.deactivateOnFinished = false;
            // The villager stands on the road before p4, next to the shed, and blocks it until the
            // gift is given.
            LevelBuilder.Blocks(villager, p4);
            var villagerFsm = Fsm(villager, "waiting");
            // After the gift the villager walks to the yard, and the walk's end moves the machine
            // on to home.
            villagerFsm.AddState("leaving", new FSM_MoveCharacter { go = { Value = yard.gameObject } });
            // the shed's second roof is no longer in the scene: its action was left without a target
            villagerFsm.AddState("home", new FSM_DisableObjectWithNotification(), new FSM_EnableObject { gameObject = { Value = chest.gameObject } },
                new FSM_RemoveRoof { go = { Value = roof.gameObject } }, new FSM_RemoveRoof());
            villagerFsm.AddTransition("waiting", "ON_RESOURCE_TASK_FINISHED", "leaving");
            villagerFsm.AddTransition("leaving", "FINISHED", "home");
        }

        /// <summary>The object's PlayMaker machine with its first state, where it starts.</summary>
        static PlayMakerFSM Fsm(Component owner, string start, params FsmStateAction[] actions)
        {
            // The first state added is the one the machine starts in, so its actions run at start.
            var fsm = owner.gameObject.AddComponent<PlayMakerFSM>();
            fsm.AddState(start, actions);
            return fsm;
        }
    }
}
