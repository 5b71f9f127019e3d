/*
 * Editor tooling and console cheats. It keeps a count of created minus cancelled tasks for an
 * on-screen status line, and in the editor records the position of each task target. On
 * LevelGameWin3Stars those positions are written to a per-level record file. The guide console
 * command reads that file back and runs GuideWizard: the user steps through the recorded targets
 * with the arrow keys and shows or hides their markers. Enter then runs _PrepareRectangles, where
 * highlight rectangles are drawn and the screen is saved as a guide image. The remaining static
 * commands edit the profile, resources or time scale.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using uFrame.Kernel;
using GartaLin.Utils;
using GartaLin.Classes;

namespace GartaLin.Services
{
    public class DebugService : SystemServiceMonoBehavior
    {
        public GameObject guideEditor;
        public GameObject guideRect;

        /// <summary>
        /// Static flags readable from other classes; in this class only ignorepath is set, by the
        /// cheat command.
        /// </summary>
        public static bool maxalways;
        public static bool openmap;
        public static bool ignorepath;

        /// <summary>
        /// Net count of task creations minus cancellations, shown by Update in the status text.
        /// </summary>
        public int clickCount;

        public Text statusText;

        private bool isEditorCoroutineStarted;

        /// <summary>
        /// Parallel lists: posRecords[i] is where taskRecords[i] stood when its task was created;
        /// entries are added and removed together.
        /// </summary>
        List<ITaskTarget> taskRecords = new List<ITaskTarget>();
        List<Vector3> posRecords = new List<Vector3>();

        /// <summary>
        /// Status text is refreshed only when this timer's Tick reports true.
        /// </summary>
        Timer timer = new Timer(1f, -1);

        #region INIT
        public override void Setup()
        {
            base.Setup();

            // These two subscriptions run in every build, while the recording ones below are
            // editor only.
            OnEvent<EventTaskCreated>().Subscribe(x => clickCount += 1);
            OnEvent<EventTaskCancelled>().Subscribe(x => clickCount -= 1);

            if (Application.isEditor == false && statusText != null)
            {
                statusText.gameObject.SetActive(false);
            }

            if (Application.isEditor == true)
            {
                OnEvent<EventTaskCreated>().Subscribe(x => OnTaskCreated(x.target));
                OnEvent<EventTaskCancelled>().Subscribe(x => OnTaskCancelled(x.target));
                OnEvent<LevelGameWin3Stars>().Subscribe(x => OnLevelWin());
                OnEvent<OnSpellStartedEvent>().Subscribe(x => OnSpellStartedEvent(x.spellType));
            }
        }

        private void OnSpellStartedEvent(eSpellType spellType)
        {
        }

        private void OnLevelWin()
        {
            // Sessions played inside the guide wizard are not saved, so replaying a record does
            // not overwrite it.
            if (isGuideEditor == false)
            {
                // save record
                var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();

                // Records go to ../Rec/<currentLevel>.txt resolved through PathUtils.GetPath; the
                // guide command reads the same path.
                var path = PathUtils.GetPath("../Rec/" + levelService.currentLevel + ".txt");

                // Only positions are stored; the wizard finds the entities again by nearest
                // position.
                BinarySerializer.Serialize(path, posRecords.Select(x => Vector3Serializable.FromVector3(x)).ToArray());
            }
        }

        void OnTaskCancelled(ITaskTarget target)
        {
            // LastIndexOf drops the most recent record of this target, so a cancel undoes the
            // latest creation and leaves earlier ones; a target with no record is ignored.
            var index = taskRecords.LastIndexOf(target);

            if (index > -1)
            {
                taskRecords.RemoveAt(index);
                // Removing at the same index keeps the two lists aligned.
                posRecords.RemoveAt(index);
            }
        }

        void OnTaskCreated(ITaskTarget target)
        {
            taskRecords.Add(target);
            posRecords.Add(target.GetGameObject().transform.position);
        }

        #endregion
        #region GUIDE WIZARD

        bool isGuideEditor;

        int currentGuide = 0;

        /// <summary>
        /// Handles input once per frame inside an endless loop, so it runs for as long as the
        /// coroutine is alive.
        /// </summary>
        public IEnumerator GuideWizard(Vector3[] records)
        {
            isGuideEditor = true;

            var taskMarkers = uFrameKernel.Container.Resolve<TaskMarkerService>();
            var inputService = uFrameKernel.Container.Resolve<InputService>();

            inputService.Push("guidewizard");

            // Hides the HUD panels by alpha so only the map and markers remain visible on screen.
            HideUIElement("level-time-panel");
            HideUIElement("goals-panel");
            HideUIElement("resource-manager");
            HideUIElement("ui-spell-panel");
            HideUIElement("ui-menu-button-container");
            HideUIElement("guide-help");
            HideUIElement("simple-bar-service");
            HideUIElement("timebar-service");
            HideUIElement("ui-hint");

            statusText.enabled = false;

            // Disabling the controller stops its per-frame logic while the wizard runs.
            uFrameKernel.Container.Resolve<LevelRuleController>().enabled = false;

            // currentObjects holds the entities revealed in the current guide step; idx is the
            // last record index stepped to, starting before the first.
            var currentObjects = new List<ResourceMapEntity>();
            int idx = -1;

            while (true)
            {

                if (Input.GetMouseButtonDown(0))
                {
                    var currentGO = inputService.GetObjectUnderMouse();

                    if (currentGO != null)
                    {
                        var entity = currentGO.GetComponent<ResourceMapEntity>();

                        if (entity != null)
                        {
                            // A click hides an existing marker, or re-shows the marker of an
                            // entity already revealed in this step; other entities are ignored.
                            if (taskMarkers.HaveMarker(entity))
                            {
                                var cmd = new HideTaskMarkerCmd() { target = entity };
                                Publish(cmd);
                            }
                            else if (currentObjects.IndexOf(entity) > -1)
                            {
                                var cmd = new ShowTaskMarkerCmd() { target = entity };
                                Publish(cmd);
                            }
                        }
                    }
                }

                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    // Example with 3 records: presses move idx to 0, 1 and 2, each showing that
                    // record's marker; the next reaches 3 and shows nothing, and any further press
                    // is clamped back to 3.
                    idx++;
                    if (idx < records.Length && idx > -1)
                    {
                        var entity = GetEntityByPosition(records[idx]);
                        var cmd = new ShowTaskMarkerCmd() { target = entity, isNormal = true };
                        Publish(cmd);

                        currentObjects.Add(entity);
                    }

                    if (idx > records.Length)
                    {
                        idx = records.Length;
                    }
                }

                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    // Hides the marker at idx before stepping back; from idx 3 with 3 records the
                    // first press only moves to 2 and the next hides record 2.
                    if (idx < records.Length && idx > -1)
                    {
                        var entity = GetEntityByPosition(records[idx]);
                        var cmd = new HideTaskMarkerCmd() { target = entity };
                        Publish(cmd);

                        currentObjects.Remove(entity);
                    }

                    idx--;

                    if (idx < -1)
                    {
                        idx = -1;
                    }
                }

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    // The rectangle editor and screenshot finish before the revealed targets are
                    // cleared for the next step.
                    yield return StartCoroutine(_PrepareRectangles());

                    for (int i = 0; i < currentObjects.Count; i++)
                    {
                        var cmd = new HideTaskMarkerCmd() { target = currentObjects[i] };
                        this.Publish(cmd);

                        currentObjects[i].SimulateTaskComplete();
                    }

                    currentObjects.Clear();
                }

                yield return null;
            }
        }

        public IEnumerator _PrepareRectangles()
        {
            // Waiting one frame means the Enter press that started this coroutine is no longer
            // reported by GetKeyDown, so the loop below does not end at once.
            yield return null;

            var input = uFrameKernel.Container.Resolve<InputService>();

            // Separate input layer while drawing, popped after the screenshot.
            input.Push("guide-editor");

            guideEditor.SetActive(true);

            var rectangles = new List<GameObject>();

            // Left drag draws a rectangle, right click deletes one, Enter finishes.
            while (Input.GetKeyDown(KeyCode.Return) == false)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Each rectangle is a clone of the guideRect template under the same parent.
                    var newRect = Instantiate(guideRect, guideRect.transform.parent);

                    newRect.SetActive(true);

                    var rect = newRect.GetComponent<RectTransform>();

                    var startInput = Input.mousePosition;

                    while (Input.GetMouseButton(0))
                    {
                        var startPposition = Camera.main.ScreenToWorldPoint(startInput);

                        var currentInput = Input.mousePosition;
                        var currentPosition = Camera.main.ScreenToWorldPoint(currentInput);

                        // we need set exactly size
                        float sx = Mathf.Min(startPposition.x, currentPosition.x);
                        float sy = Mathf.Max(startPposition.y, currentPosition.y);
                        // calc width
                        float width = Mathf.Abs(startInput.x - currentInput.x);
                        // calc height
                        float height = Mathf.Abs(startInput.y - currentInput.y);

                        // The corner is placed from world points while width and height come from
                        // the drag distance in screen pixels.
                        rect.position = new Vector3(sx, sy, rect.position.z);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

                        yield return null;
                    }

                    rectangles.Add(newRect);
                }

                if (Input.GetMouseButtonDown(1))
                {
                    // Only the first rectangle that strictly contains the cursor is removed per
                    // click, and the break stops the loop right after RemoveAt.
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        var rect = rectangles[i].GetComponent<RectTransform>();

                        var corners = new Vector3[4];
                        rect.GetWorldCorners(corners);

                        var minx = corners.Select(x => x.x).Min();
                        var miny = corners.Select(y => y.y).Min();
                        var maxx = corners.Select(x => x.x).Max();
                        var maxy = corners.Select(y => y.y).Max();

                        var currentPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                        if (currentPoint.x > minx && currentPoint.x < maxx && currentPoint.y > miny && currentPoint.y < maxy)
                        {
                            Destroy(rectangles[i]);
                            rectangles.RemoveAt(i);

                            break;
                        }
                    }
                }

                yield return null;
            }

            // The cursor is hidden and the capture waits for the end of the frame so ReadPixels
            // reads the fully rendered screen.
            Cursor.visible = false;

            yield return new WaitForEndOfFrame();

            // Captures the whole screen and writes it as ../Guides/<level>_<currentGuide>.png;
            // currentGuide then increases so each Enter in the wizard yields a new file.
            var texture = new Texture2D(Screen.width, Screen.height);
            texture.ReadPixels(new Rect(0f, 0f, texture.width, texture.height), 0, 0);

            var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();

            File.WriteAllBytes(PathUtils.GetPath(string.Format("../Guides/{0}_{1}.png", levelService.currentLevel, currentGuide)), texture.EncodeToPNG());
            // The texture is needed only for encoding and is destroyed right after.
            Destroy(texture);

            // Drawn rectangles are removed after the capture so the next guide step starts empty.
            for (int i = 0; i < rectangles.Count; i++)
            {
                Destroy(rectangles[i]);
            }

            rectangles.Clear();

            guideEditor.SetActive(false);

            input.Pop();

            currentGuide++;

            Cursor.visible = true;
        }

        #endregion

        /// <summary>
        /// Editor only: rebuilds the status line on timer ticks and assigns it only if the text
        /// changed.
        /// </summary>
        public void Update()
        {
            if (Application.isEditor == true)
            {
                if (timer.Tick())
                {
                    if (statusText != null)
                    {
                        var statusTextValue = string.Format("click: {0} time: {1}", clickCount, uFrameKernel.Container.Resolve<LevelTimeService>().GetFullTimePlay());

                        if (statusText.text != statusTextValue)
                        {
                            statusText.text = statusTextValue;
                        }
                    }
                }
            }
        }

        ResourceMapEntity GetEntityByPosition(Vector3 position)
        {
            // Picks the nearest entity in 2D, as the positions become Vector2 and z is dropped;
            // First throws if the scene has no ResourceMapEntity.
            return FindObjectsOfType<ResourceMapEntity>().OrderBy(x => Vector2.Distance(x.transform.position, position)).First();
        }

        public void HideUIElement(string elem)
        {
            // GameObject.Find returns null for a missing name, which the overload below ignores.
            HideUIElement(GameObject.Find(elem));
        }

        /// <summary>
        /// Hides by alpha only, adding a CanvasGroup when none exists; the object itself stays
        /// active.
        /// </summary>
        public void HideUIElement(GameObject element)
        {
            if (element != null)
            {
                var cg = element.GetComponent<CanvasGroup>();
                if (cg == null)
                {
                    cg = element.AddComponent<CanvasGroup>();
                }

                cg.alpha = 0f;
            }

        }

        [WBCommand("opencomics", "Unlock all comicses", false)]
        public static void OpenComicses(object[] args)
        {
            // Sets the flags comics0_open through comics9_open, then saves the profile.
            var profile = UserProfileManager.GetInstance().GetCurrentProfile();

            for (int j = 0; j < 10; j++)
            {
                profile.storage[string.Format("comics{0}_open", j)] = true;
            }

            UserProfileManager.GetInstance().Save();
        }

        /// <summary>
        /// Starts GuideWizard on the resolved DebugService with the positions from this level's
        /// record file, or logs an error when the file does not exist.
        /// </summary>
        [WBCommand("guide", "Start guide wizard", false)]
        public static void Guide(object[] args)
        {
            // load wizard script
            var levelService = uFrameKernel.Container.Resolve<LevelSettingsService>();

            var path = PathUtils.GetPath("../Rec/" + levelService.currentLevel + ".txt");

            if (File.Exists(path))
            {
                var arr = BinarySerializer.Deserialize(path) as Vector3Serializable[];

                var lst = arr.Select(x => x.ToVector3()).ToArray();

                uFrameKernel.Container.Resolve<DebugService>().StartCoroutine(uFrameKernel.Container.Resolve<DebugService>().GuideWizard(lst));
            }
            else
            {
                WBConsole.LogError("No record founded for this level! Can't start guide wizard.");
            }
        }

        [WBCommand("setspeed", "Setting timescale\nUsage: setspeed [floatmultiplier]", false)]
        public static void SetSpeed(object[] args)
        {
            // The value is read from args[1]; with no value, or one that is not a parsable string,
            // only an error is logged. While the bot is enabled its Update overwrites this scale
            // every frame.
            if (args.Length > 1)
            {
                var modifierStr = args[1] as string;

                float multiplier = 1f;
                if (float.TryParse(modifierStr, out multiplier))
                {
                    Time.timeScale = multiplier;
                }
                else
                {
                    WBConsole.LogError("Error to parse [multiplier]: " + args[1]);
                }
            }
            else
            {
                WBConsole.LogError("Usage: setspeed [multiplier]");
            }
        }

        [WBCommand("ai", "Enable AI\nUsage: ai true|false", false)]
        public static void AI(object[] args)
        {
            // bool.TryParse accepts true or false in any letter case; the result is passed to
            // BotService.Toggle, which also sets the time scale.
            if (args.Length > 1)
            {
                var modifierStr = args[1] as string;

                bool flag = false;
                if (bool.TryParse(modifierStr, out flag))
                {
                    uFrameKernel.Container.Resolve<BotService>().Toggle(flag);
                }
                else
                {
                    WBConsole.LogError("Error to parse [flag]: " + args[1]);
                }
            }
            else
            {
                WBConsole.LogError("Require argument [flag]");
            }
        }

        [WBCommand("collectpuzzles", "Collect all puzzle pieces", false)]
        public static void CollectPuzzlePieces(object[] args)
        {
            var userProfile = UserProfileManager.GetInstance().GetCurrentProfile();

            // Marks pieces 0_0 through 4_9, fifty in all, then saves.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    userProfile.SetPuzzleCollected(i + "_" + j);
                }
            }

            UserProfileManager.GetInstance().Save();
        }

        [WBCommand("maxresources", "Setup max resources", false)]
        public static void MaxResources(object[] args)
        {
            uFrameKernel.Container.Resolve<ResourceManager>().SetMax();
        }

        /// <summary>
        /// Same as maxresources, plus the static ignorepath flag, which stays set for the rest of
        /// the session unless other code clears it.
        /// </summary>
        [WBCommand("cheat", "Setup max resources and ignorepath", false)]
        public static void Cheat(object[] args)
        {
            uFrameKernel.Container.Resolve<ResourceManager>().SetMax();
            ignorepath = true;
        }
    }
}
