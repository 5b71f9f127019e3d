using System.Linq;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Classes.Path;
using GartaLin.Components;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// What a level scene is made of: its root with the level number, the camera, the roads (PathData),
    /// the workers' parent "root", and map objects with their sprites, colliders and entry points.
    /// </summary>
    public class LevelBuilder
    {
        readonly PathData paths;
        public readonly Transform root;

        public LevelBuilder(int level)
        {
            var camera = Build.Camera();
            camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Blur>().enabled = false;
            var scene = Build.Object<GameScene>("level-scene");
            scene.Settings = new GameSceneSettings { levelNumber = level };
            scene.KernelScene = "levelkernel";
            paths = Build.Object<PathData>("paths");
            root = Build.Object("root").transform;
        }

        /// <summary>A road point; links go both ways.</summary>
        public PathPoint Point(string name, float x, float y, params PathPoint[] links)
        {
            var point = Build.Object<PathPoint>(name, paths.transform);
            point.transform.position = new Vector3(x, y, 0);
            point.links = links;
            return point;
        }

        /// <summary>A map object: a collider to click, an entry point below it (offset), its config id.</summary>
        public T Entity<T>(string name, string id, float x, float y, float entryX = 0, float entryY = -1) where T : MapEntity
        {
            var go = Build.Object(name, root, x, y);
            go.AddComponent<BoxCollider2D>();
            var entity = go.AddComponent<T>();
            entity.id = id;
            entity.guid = name;
            entity.enterPoints = new[] { new Vector3(entryX, entryY, 0), Vector3.zero, Vector3.zero };
            return entity;
        }

        /// <summary>Children that are the object's states (stages, levels), each a sprite.</summary>
        public static void States(Component owner, params string[] sprites)
        {
            foreach (var sprite in sprites)
            {
                Build.Object<SpriteRenderer>(sprite.Substring(sprite.LastIndexOf('/') + 1), owner.transform).sprite = Build.Sprite(sprite);
            }
        }

        public static SpriteRenderer Sprite(Component owner, string sprite)
        {
            var renderer = owner.GetComponent<SpriteRenderer>() ?? owner.gameObject.AddComponent<SpriteRenderer>();
            renderer.sprite = Build.Sprite(sprite);
            return renderer;
        }

        /// <summary>A worker prefab: sprite, animator and the worker's id for its speeds.</summary>
        public static GameObject Worker(string name, WorkerEntity.eWorkerType type)
        {
            var worker = Build.Object<WorkerEntity>(name);
            worker.id = name;
            worker.workerType = type;
            Sprite(worker, "characters/" + name);
            worker.gameObject.AddComponent<Animator>();
            worker.gameObject.AddComponent<Mover>();
            return Engine.Prefab(worker.gameObject);
        }

        /// <summary>A house: its states (ruins, then one per level), then a worker icon slot per level that RebuildIcons shows.</summary>
        public T House<T>(string name, string id, float x, float y, int level, GameObject worker, float entryX, float entryY) where T : LivingBuilding
        {
            var house = Entity<T>(name, id, x, y, entryX, entryY);
            house.level = level;
            house.workerPrefab = worker;
            States(house, "buildings/" + id + "-0", "buildings/" + id + "-1", "buildings/" + id + "-2", "buildings/" + id + "-3");
            for (int s = 0; s < 3; s++)
            {
                var slot = Build.Object<UIClipSlot>("slot" + s, house.transform);
                Build.Object<SpriteRenderer>("enabled", slot.transform).sprite = Build.Sprite("ui/worker-home");
                Build.Object<SpriteRenderer>("disabled", slot.transform).sprite = Build.Sprite("ui/worker-away");
            }
            return house;
        }

        /// <summary>An alchemist that makes gold for two food, and the foundation (at foundationX) its gold lands on.</summary>
        public AlchemyBuilding Alchemist(float x, float y, float entryY, float foundationX)
        {
            var alchemist = Entity<AlchemyBuilding>("alchemist", "alchemist", x, y, 0, entryY);
            States(alchemist, "buildings/alchemist-0", "buildings/alchemist-1", "buildings/alchemist-2");
            alchemist.price = "FOOD:2";
            alchemist.produceResource = Resource.eType.GOLD;
            alchemist.buttonHeader = "alchemist.order";
            alchemist.icon = Build.Sprite("Icons/SimpleResources/gold");
            alchemist.fxProgress = "fx-work";
            var foundation = Entity<Foundation>("alchemist-foundation", "foundation", foundationX, -1.5f);
            foundation.tag = "Foundation";
            Object.Destroy(foundation.GetComponent<BoxCollider2D>());
            Sprite(foundation, "map/foundation");
            Build.Object("progress", foundation.transform);
            return alchemist;
        }

        /// <summary>The object blocks the road at these points until its task takes it off the road.</summary>
        public static void Blocks(Component blocker, params PathPoint[] points)
        {
            foreach (var point in points) point.objects.Add(blocker.gameObject);
        }
    }
}
