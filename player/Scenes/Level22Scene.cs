using GartaLin.Classes;
using GartaLin.Cutscenes;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// "level22": the main house with its worker, the hero and Aurika by it, a bush, and the deer by the road's
    /// end; at the win Cutscene22 walks the heroes to the deer sledge, which takes the deer's place and drives off.
    /// </summary>
    public static class Level22Scene
    {
        public static void Build()
        {
            var level = new LevelBuilder(22);
            var p0 = level.Point("p0", 0, 0);
            var p1 = level.Point("p1", 3, 0, p0);
            level.Point("p2", 6, 0, p1);
            level.House<MainBuilding>("main-building", "house", -2, 0, 1, LevelBuilder.Worker("worker", WorkerEntity.eWorkerType.WORKER), 2, 0);
            Level7Scene.Hero(level, "hero", WorkerEntity.eWorkerType.MAINHERO, -1, -1);
            Level7Scene.Hero(level, "aurika", WorkerEntity.eWorkerType.AURIKA, -1, 1);

            var bush = level.Entity<ResourceRestoreable>("bush", "bush", 3, -1.5f, 0, 0.8f);
            LevelBuilder.States(bush, "map/bush-empty", "map/bush-growing", "map/bush");

            var deer = Player.Build.Object<SpriteRenderer>("deer", level.root);
            deer.transform.position = new Vector3(7, 0.5f, 0);
            deer.sprite = Player.Build.Sprite("map/deer");
            var sledge = Player.Build.Object<SpriteRenderer>("deer-sledge", level.root);
            sledge.transform.position = new Vector3(7, 0, 0);
            sledge.sprite = Player.Build.Sprite("map/deer-sledge");
            sledge.gameObject.AddComponent<Animator>();

            var cutscene = Player.Build.Object<Cutscene22>("cutscene", level.root);
            cutscene.deerSledge = sledge.gameObject;
            cutscene.deactivateTarget = deer.gameObject;
        }
    }
}
