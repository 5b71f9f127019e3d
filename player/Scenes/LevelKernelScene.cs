/*
 * Builds the level kernel scene: a uFrameKernel object with three children, "Services" (one
 * GameObject per service component), a 1280x800 "UICanvas" and "Originals" (inactive template
 * objects). Build creates these roots first and stores the services transform in a static field,
 * because Service<T>, PausePanel and EquipmentPanel all parent to it or search it. Services are
 * then added one after another, most getting their templates or UI references assigned right after
 * creation. The static helpers below build UI sub-trees from Player.Build primitives and return
 * the component that a service field needs. EquipmentPanel looks up EquipmentService under
 * services, so that service must be created before the panel is built.
 */
using System.Linq;
using Assets.Game.Classes;
using Assets.Game.Services;
using GartaLin;
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// "levelkernel": the uFrame kernel of the levels with every service, the level's interface
    /// (UICanvas: time, goals, resources, spells, hints, dialogues, the level's windows) and the
    /// originals that the pools copy.
    /// </summary>
    public static class LevelKernelScene
    {
        /// <summary>
        /// Each name becomes an inactive FXEntity under "Originals" with that name and a particle
        /// system. The level scenes use the same strings, for example "fx-stars" as a cutscene's
        /// fxFinished and "fx-flash-big" as a bell's fxName.
        /// </summary>
        public static readonly string[] Effects =
        {
            "fx-barrier-small-fin", "fx-blizzard-storm", "fx-booster_object", "fx-build-smoke-small", "fx-build-up",
            "fx-feathers", "fx-flash-big", "fx-gold-fish", "fx-gold-fish-ui", "fx-ice_block", "fx-icon", "fx-icon-loop",
            "fx-level-target", "fx-main-building", "fx-repairs", "fx-resource-development", "fx-resources-fast",
            "fx-resources-gold", "fx-spell-punch", "fx-spell-restore", "fx-star", "fx-stars", "fx-hit", "fx-work", "fx-done"
        };

        /// <summary>
        /// Null until Build assigns it. Service&lt;T&gt;, PausePanel and EquipmentPanel all read
        /// it, so they only work after Build's first lines have run.
        /// </summary>
        static Transform services;

        /// <summary>
        /// Creates a GameObject named after the type (for example "InputService") under services
        /// and adds T to it. Calling it twice for one T gives two objects with the same name.
        /// </summary>
        static T Service<T>() where T : Component
        {
            return Player.Build.Object<T>(typeof(T).Name, services);
        }

        public static void Build()
        {
            // The kernel, the services root, the canvas and the originals root are made before any
            // service, because every later step parents to one of them.
            var kernel = Player.Build.Object<uFrameKernel>("Kernel");
            services = Player.Build.Object("Services", kernel.transform).transform;
            var ui = Player.Build.Ui("UICanvas", kernel.transform, 1280, 800).transform;
            var pools = Player.Build.Object("Originals", kernel.transform).transform;

            Service<InputService>();
            Service<LevelSettingsService>();
            Service<ScoreService>();
            Service<PathService>();
            // Starts the pool service with an empty list of created objects rather than leaving
            // the field unset.
            Service<PoolService>().createdGameObjects = new System.Collections.Generic.List<GameObject>();
            Service<ResourceManager>();
            Service<WorkerManager>();
            Service<TaskService>();
            Service<AchievementService>();
            Service<AnalyticsService>();
            Service<StartHighlightService>();
            // One sprite per eEquipmentType name, in declaration order, loaded from the lowercased
            // name: the member NONE loads "equipment/none". An index into sprites therefore
            // follows the enum's declaration order.
            Service<EquipmentService>().sprites = System.Enum.GetNames(typeof(EquipmentService.eEquipmentType)).Select(n => Player.Build.Sprite("equipment/" + n.ToLower())).ToArray();
            Service<BotService>();
            // The debug status text sits directly on the canvas. The guide editor and its
            // "guide-rect" image both start hidden, the rect as a child of the editor.
            var debug = Service<DebugService>();
            debug.statusText = Player.Build.Text(ui, "debug-status");
            debug.guideEditor = Player.Build.Ui("guide-editor", ui);
            debug.guideRect = Player.Build.Image(debug.guideEditor.transform, "guide-rect", "ui/guide-rect").gameObject;
            debug.guideRect.SetActive(false);
            debug.guideEditor.SetActive(false);
            // The storm service gets a PlayMakerFSM component; no states are added to it here.
            Service<StormService>().gameObject.AddComponent<PlayMakerFSM>();

            // Both templates go through Marker, so both start inactive with a renderer, an
            // animator and an "index" TextMesh. Only the error marker's sprite is set here, to
            // "ui/task-marker-no".
            var markers = Service<TaskMarkerService>();
            markers.original = Marker<TaskMarkerEntity>("task-marker", pools);
            markers.originalError = Marker<TaskMarkerNoEntity>("task-marker-no", pools);
            markers.originalError.GetComponent<SpriteRenderer>().sprite = Player.Build.Sprite("ui/task-marker-no");

            var fx = Service<FXService>();
            // Each effect is deactivated as soon as it is made, so templates never play in the
            // scene; the resulting array keeps the order of Effects.
            fx.originals = Effects.Select(name =>
            {
                var effect = Player.Build.Object<FXEntity>(name, pools);
                // Only the blizzard storm loops; every other effect's particle system has loop set
                // to false.
                effect.gameObject.AddComponent<ParticleSystem>().loop = name == "fx-blizzard-storm";
                effect.gameObject.SetActive(false);
                return effect;
            }).ToArray();

            var outline = Service<OutlineHintService>();
            outline.original = Player.Build.Object<OutlineHintEntity>("outline-hint", pools);
            outline.original.gameObject.AddComponent<SpriteRenderer>();
            // Sets nine sprite fields by reflection, named size plus state: "small" and "Normal"
            // set the field smallNormal to the sprite "outline/small-normal". If OutlineHintEntity
            // had no field of that name, GetField would return null and SetValue would throw.
            foreach (var size in new[] { "small", "medium", "big" })
            {
                foreach (var state in new[] { "Normal", "Order", "Unavailable" })
                {
                    typeof(OutlineHintEntity).GetField(size + state).SetValue(outline.original, Player.Build.Sprite("outline/" + size + "-" + state.ToLower()));
                }
            }
            // The outline template is deactivated only after all nine fields are set.
            outline.original.gameObject.SetActive(false);

            var stars = Service<StarGeneratorService>();
            stars.original = Player.Build.Object<StarResourceEntity>("star", pools);
            stars.original.gameObject.AddComponent<SpriteRenderer>();
            // The sprites are in the order score, spell, time, daytime, so index 0 is "star/score"
            // and index 3 is "star/daytime".
            stars.original.spriteByType = new[] { "star/score", "star/spell", "star/time", "star/daytime" }.Select(Player.Build.Sprite).ToArray();
            stars.original.gameObject.SetActive(false);

            var floatResources = Service<FloatResourceVisualizer>();
            // Unlike most templates, the floating resource and floating text originals are UI
            // objects under the canvas, not children of "Originals", so they can use Image and
            // Text.
            floatResources.original = Player.Build.Ui("float-resource", ui).AddComponent<FloatResourceEntity>();
            Player.Build.Image(floatResources.original.transform, "Image");
            Player.Build.Text(floatResources.original.transform, "Text");
            floatResources.original.gameObject.SetActive(false);

            var floatText = Service<FloatTextVisualizer>();
            floatText.original = Player.Build.Ui("float-text", ui).AddComponent<FloatTextEntity>();
            Player.Build.Text(floatText.original.transform, "Text");
            floatText.original.gameObject.SetActive(false);

            // Both bar templates come from Bar: inactive 60x8 UI objects whose fill image is "ui/"
            // plus the name, for example "ui/simple-bar".
            Service<SimplebarService>().original = Bar<SimplebarEntity>("simple-bar", ui);
            Service<UpgradeBarService>().original = Bar<UpgradeBarEntity>("upgrade-bar", ui);
            var attention = Service<AttentionService>();
            attention.original = Player.Build.Object<AttentionEntity>("attention", pools);
            attention.original.gameObject.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("ui/attention");

            var helper = Service<HelperService>();
            // The arrow and path-dot originals are plain GameObjects with only a sprite renderer,
            // and unlike the other templates they are not deactivated here.
            helper.arrowOriginal = Player.Build.Object("arrow", pools);
            helper.arrowOriginal.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("ui/arrow");
            helper.dotOriginal = Player.Build.Object("path-dot", pools);
            helper.dotOriginal.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("ui/path-dot");

            Service<HintService>().panel = HintPanel(ui);

            // The tutorial's black screen and hole are kept under "Originals", each as a sprite
            // renderer ("ui/black" and "ui/hole").
            var hole = Service<HoleService>();
            hole.blackScreen = Player.Build.Object<TutorialBlackScreen>("tutorial-black-screen", pools);
            hole.blackScreen.gameObject.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("ui/black");
            hole.hole = Player.Build.Object("tutorial-hole", pools).transform;
            hole.hole.gameObject.AddComponent<SpriteRenderer>().sprite = Player.Build.Sprite("ui/hole");

            var buildingUi = Service<BuildingUIService>();
            // The alchemy template's "order" button gets an "icon" child image and a
            // UIAlchemyButton; its click handler is passed as null.
            buildingUi.alchemyOriginal = Player.Build.Ui("ui-alchemy", ui).AddComponent<UIAlchemyEntity>();
            buildingUi.alchemyOriginal.button = Player.Build.Button(buildingUi.alchemyOriginal.transform, "order", null, null);
            Player.Build.Image(buildingUi.alchemyOriginal.button.transform, "icon");
            buildingUi.alchemyOriginal.button.gameObject.AddComponent<UIAlchemyButton>();
            // The radio template has three buttons, food, wood and gold, each labelled from a
            // "ui.radio." key and with no click handler.
            var radio = Player.Build.Ui("ui-radio", ui).AddComponent<UIRadioEntity>();
            radio.foodButton = Player.Build.Button(radio.transform, "food", "ui.radio.food", null);
            radio.woodButton = Player.Build.Button(radio.transform, "wood", "ui.radio.wood", null);
            radio.goldButton = Player.Build.Button(radio.transform, "gold", "ui.radio.gold", null);
            buildingUi.radioOriginal = radio;

            var interact = Service<InteractButtonService>();
            // The interact button's states hold two sprites: index 0 is the normal "ui/interact",
            // index 1 "ui/interact-disabled".
            interact.original = Player.Build.Button<Button>(ui, "interact-button", null, null).gameObject.AddComponent<UIInteractButton>();
            interact.original.states = new[] { Player.Build.Sprite("ui/interact"), Player.Build.Sprite("ui/interact-disabled") };

            // The panels are built before the services that use them (GoalsPanel before
            // GoalService, SpellPanel before SpellService). EquipmentPanel runs after
            // EquipmentService exists, because it looks that service up.
            TimePanel(ui);
            GoalsPanel(ui);
            Service<GoalService>();
            ResourcePanel(ui);
            SpellPanel(ui);
            Service<SpellService>().spellTutorialWindow = SpellTutorialWindow(ui);
            EquipmentPanel(ui);
            // The level timer runs in STARS mode for every level built on this kernel.
            Service<LevelTimeService>().workingMode = LevelTimeService.eWorkingMode.STARS;

            DialoguesPanel(ui);
            Service<DialogueService>();
            var cutscene = Service<CutsceneService>();
            // The letterbox bars are two copies of "ui/letterbox", placed 100 units above and
            // below the canvas centre.
            cutscene.top = Player.Build.Image(ui, "cutscene-top", "ui/letterbox").gameObject;
            cutscene.bottom = Player.Build.Image(ui, "cutscene-bottom", "ui/letterbox").gameObject;
            cutscene.top.transform.localPosition = new Vector3(0, 100, 0);
            cutscene.bottom.transform.localPosition = new Vector3(0, -100, 0);
            var tutorial = Service<NewTutorialService>();
            // The tutorial window is a 300x100 UI rect with a single "Text" child.
            tutorial.tutorialWindow = Player.Build.Ui("ui-tutorial", ui, 300, 100).GetComponent<RectTransform>();
            Player.Build.Text(tutorial.tutorialWindow, "Text");

            var rules = Service<LevelRuleController>();
            // The rule controller owns the briefing, start, win and lose panels. The lose panel's
            // restart and map buttons call that panel's own Restart and ExitMap.
            rules.uiBriefingPanel = BriefingPanel(ui);
            rules.uiStartPanel = Player.Build.Window<UIStartPanel>("ui-start-panel", ui);
            Player.Build.Label(rules.uiStartPanel.transform, "Text", "ui.startpanel.click");
            rules.uiWinPanel = WinPanel(ui);
            rules.uiLosePanel = Player.Build.Window<UILosePanel>("ui-lose-panel", ui);
            Player.Build.Label(rules.uiLosePanel.transform, "Text", "ui.losepanel.header");
            Player.Build.Button(rules.uiLosePanel.transform, "restart", "ui.winpanel.restart", rules.uiLosePanel.Restart);
            Player.Build.Button(rules.uiLosePanel.transform, "map", "ui.winpanel.map", rules.uiLosePanel.ExitMap);
            AchievementsPanel(ui);
            LeaderboardsScene.LeaderboardWindow(ui);
            // The win and lose fireworks are bare particle systems directly under the kernel, not
            // templates under "Originals".
            Player.Build.Object<ParticleSystem>("fx-fireworks-win", kernel.transform);
            Player.Build.Object<ParticleSystem>("fx-fireworks-lose", kernel.transform);

            // PausePanel also creates PauseService through Service<T>, so it ends up under
            // services like the others.
            PausePanel(ui);
            MainMenuScene.PromptWindow(ui);
            MainMenuScene.OptionsWindow(ui);
            GuideWindow(ui);
        }

        /// <summary>
        /// Builds an inactive marker template with a sprite renderer, an animator and an "index"
        /// TextMesh child. Both of its sprites are set: normal "ui/task-marker" and queued
        /// "ui/task-marker-queued".
        /// </summary>
        static T Marker<T>(string name, Transform parent) where T : TaskMarkerEntity
        {
            var marker = Player.Build.Object<T>(name, parent);
            marker.gameObject.AddComponent<SpriteRenderer>();
            marker.gameObject.AddComponent<Animator>();
            Player.Build.Object<TextMesh>("index", marker.transform);
            marker.normal = Player.Build.Sprite("ui/task-marker");
            marker.queued = Player.Build.Sprite("ui/task-marker-queued");
            marker.gameObject.SetActive(false);
            return marker;
        }

        /// <summary>
        /// Builds an inactive 60x8 UI bar with a single "fill" image; the name picks the sprite, so
        /// "upgrade-bar" loads "ui/upgrade-bar".
        /// </summary>
        static T Bar<T>(string name, Transform ui) where T : Entity
        {
            var bar = Player.Build.Ui(name, ui, 60, 8).AddComponent<T>();
            Player.Build.Image(bar.transform, "fill", "ui/" + name);
            bar.gameObject.SetActive(false);
            return bar;
        }

        /// <summary>
        /// Builds a 250x150 hint panel: header, description, then four resource lists (require,
        /// produce, willproduce, stack), each with a label and four icon-and-count slots.
        /// </summary>
        static RectTransform HintPanel(Transform ui)
        {
            var panel = Player.Build.Ui("ui-hint", ui, 250, 150).GetComponent<RectTransform>();
            Player.Build.Text(panel, "header");
            Player.Build.Text(panel, "description");
            foreach (var list in new[] { "require", "produce", "willproduce", "stack" })
            {
                var resources = Player.Build.Ui(list, panel).transform;
                Player.Build.Text(resources, "label");
                for (int i = 0; i < 4; i++)
                {
                    var slot = Player.Build.Ui("slot" + i, resources).AddComponent<UIHintResourceSlot>();
                    Player.Build.Image(slot.transform, "icon");
                    Player.Build.Text(slot.transform, "count");
                }
                // UIHintResources is added only after the list's label and four slots exist, so
                // they are already children when the component is attached.
                resources.gameObject.AddComponent<UIHintResources>();
            }
            return panel;
        }

        /// <summary>
        /// Builds the 40x300 time panel with a fill, a gold and a silver medal (each a back plus a
        /// medal image) and an animated freeze image with appear and disappear particles. The
        /// daytime bar is a separate object directly on the canvas.
        /// </summary>
        static void TimePanel(Transform ui)
        {
            var panel = Player.Build.Ui("level-time-panel", ui, 40, 300).transform;
            panel.gameObject.AddComponent<CanvasGroup>();
            Player.Build.Image(panel, "fill", "ui/time-fill");
            foreach (var medal in new[] { "gold", "silver" })
            {
                var m = Player.Build.Ui(medal, panel).transform;
                Player.Build.Image(m, "back", "ui/medal-back");
                Player.Build.Image(m, "medal", "ui/medal-" + medal);
            }
            var freeze = Player.Build.Image(panel, "freeze", "ui/freeze");
            freeze.gameObject.AddComponent<Animator>();
            Player.Build.Object<ParticleSystem>("appear_particles", freeze.transform);
            Player.Build.Object<ParticleSystem>("disappear_particles", freeze.transform);
            var daytime = Player.Build.Ui("ui-daytime", ui).transform;
            Player.Build.Ui("fill", daytime).AddComponent<UIImageFlash>().sprite = Player.Build.Sprite("ui/daytime-fill");
        }

        /// <summary>
        /// Builds one goal entry as a template: its text with a mark image, and an "Image" holding
        /// both a normal and a checked sprite.
        /// </summary>
        static void GoalsPanel(Transform ui)
        {
            var panel = Player.Build.Ui("goals-panel", ui).transform;
            var goal = Player.Build.Ui("goal", panel).AddComponent<UIGoalEntity>();
            goal.gameObject.AddComponent<Animator>();
            var text = Player.Build.Text(goal.transform, "Text");
            Player.Build.Image(text.transform, "mark-image", "ui/goal-mark");
            var image = Player.Build.Ui("Image", goal.transform).transform;
            Player.Build.Image(image, "normal", "ui/goal");
            Player.Build.Image(image, "checked", "ui/goal-checked");
        }

        static void ResourcePanel(Transform ui)
        {
            var manager = Player.Build.Ui("resource-manager", ui).AddComponent<UIResourceManager>();
            // Makes one slot for each of the values 0 to 4 of Resource.eType, each named and
            // iconed by the lowercased member name. A value with no member would show as its
            // number, for example "4". Each slot's text starts at "0".
            for (int i = 0; i < 5; i++)
            {
                var slot = Player.Build.Ui(((Resource.eType)i).ToString().ToLower(), manager.transform).transform;
                Player.Build.Image(slot, "Image", "Icons/SimpleResources/" + ((Resource.eType)i).ToString().ToLower());
                Player.Build.Text(slot, "Text", "0");
                Player.Build.Object<ParticleSystem>("fx-stars-bonus", slot);
            }
            // The three resource backgrounds (normal, plus1, plus2) are placed on the canvas
            // itself, not under the manager.
            manager.normal = Player.Build.Image(ui, "resource-back", "ui/resources").gameObject;
            manager.plus1 = Player.Build.Image(ui, "resource-back-plus1", "ui/resources-plus1").gameObject;
            manager.plus2 = Player.Build.Image(ui, "resource-back-plus2", "ui/resources-plus2").gameObject;
        }

        /// <summary>
        /// Builds the spell bar with a 300x20 fill and three slots numbered 0 to 2. Each slot has
        /// inactive and active images and a hint with its own CanvasGroup.
        /// </summary>
        static void SpellPanel(Transform ui)
        {
            var panel = Player.Build.Ui("ui-spell-panel", ui).AddComponent<UISpellPanel>();
            var bar = Player.Build.Ui("spell-bar", panel.transform, 300, 20).transform;
            panel.fillImage = Player.Build.Image(bar, "fill-bar", "ui/spell-fill");
            panel.fillImage.rectTransform.sizeDelta = new Vector2(300, 20);
            var slots = Player.Build.Ui("slots", panel.transform).transform;
            panel.slots = new UISpellSlot[3];
            for (int i = 0; i < 3; i++)
            {
                var slot = Player.Build.Ui("slot" + i, slots).AddComponent<UISpellSlot>();
                slot.slotIdx = i;
                slot.inactive = Player.Build.Image(slot.transform, "inactive");
                slot.active = Player.Build.Image(slot.transform, "active");
                var hint = Player.Build.Ui("hint", slot.transform).transform;
                hint.gameObject.AddComponent<CanvasGroup>();
                Player.Build.Text(hint, "Text");
                panel.slots[i] = slot;
            }
            // On and off sprites are one per eSpellType name, in declaration order: a member named
            // X loads "spells/x_on" and renames that sprite "x_on".
            var spells = System.Enum.GetNames(typeof(eSpellType)).Select(n => n.ToLower()).ToArray();
            panel.OnSprites = spells.Select(n => Named("spells/" + n + "_on", n + "_on")).ToArray();
            panel.OffSprites = spells.Select(n => Named("spells/" + n + "_off", n + "_off")).ToArray();
        }

        /// <summary>
        /// Loads the sprite and overwrites its name, so the name no longer depends on the file
        /// path.
        /// </summary>
        static Sprite Named(string path, string name)
        {
            var sprite = Player.Build.Sprite(path);
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Builds a window with an image, a header, a description and an "ok" button wired to the
        /// window's own Close.
        /// </summary>
        static UISpellTutorialWindow SpellTutorialWindow(Transform ui)
        {
            var window = Player.Build.Window<UISpellTutorialWindow>("ui-spell-tutorial", ui);
            window.image = Player.Build.Image(window.transform, "image");
            window.header = Player.Build.Text(window.transform, "header");
            window.description = Player.Build.Text(window.transform, "description");
            Player.Build.Button(window.transform, "close", "ui.ok", window.Close);
            return window;
        }

        /// <summary>
        /// The equipped item's badge with its hint, the button that opens the picker (its onClick wired here,
        /// as in the scene), the picker with an item per kind, and the window of a newly unlocked item.
        /// </summary>
        static void EquipmentPanel(Transform ui)
        {
            var display = Player.Build.Ui("ui-equipment", ui).AddComponent<UIEquipmentDisplay>();
            display.gameObject.AddComponent<CanvasGroup>();
            display.icon = Player.Build.Image(display.transform, "icon");
            var hint = Player.Build.Ui("hint", display.transform).transform;
            hint.gameObject.AddComponent<CanvasGroup>();
            Player.Build.Text(hint, "Text");

            var selection = Player.Build.Window<UIEquipmentSelection>("ui-equipment-selection", ui);
            foreach (EquipmentService.eEquipmentType type in System.Enum.GetValues(typeof(EquipmentService.eEquipmentType)))
            {
                // NONE gets no entry, so the picker holds one item for each other kind.
                if (type == EquipmentService.eEquipmentType.NONE) continue;
                var item = Player.Build.Ui(type.ToString().ToLower(), selection.transform).AddComponent<UIEquipmentSelectableItem>();
                item.equipmentType = type;
                item.icon = Player.Build.Image(item.transform, "icon");
                item.lockObjects = new[] { Player.Build.Image(item.transform, "lock", "ui/equipment-lock").gameObject };
                item.selectedObject = Player.Build.Image(item.transform, "selected", "ui/equipment-selected").gameObject;
                item.equipButton = Player.Build.Button(item.transform, "equip", "ui.equipment.equip", null);
                item.description = Player.Build.Text(item.transform, "description");
            }
            Player.Build.Button(selection.transform, "close", "ui.close", selection.Close);

            // The badge button's click calls selection.Show, which is how the picker opens. The
            // button field is filled from the Button component that Build.Button made.
            var button = Player.Build.Button<Button>(ui, "ui-equipment-button", null, selection.Show).gameObject.AddComponent<UIEquipmentDisplayButton>();
            button.gameObject.AddComponent<CanvasGroup>();
            button.button = button.GetComponent<Button>();
            button.icon = Player.Build.Image(button.transform, "icon");

            var unlocked = Player.Build.Window<UIEquipmentUnlockedWindow>("ui-equipment-unlocked", ui);
            unlocked.image = Player.Build.Image(unlocked.transform, "image");
            unlocked.header = Player.Build.Text(unlocked.transform, "header");
            unlocked.description = Player.Build.Text(unlocked.transform, "description");
            Player.Build.Button(unlocked.transform, "close", "ui.ok", unlocked.Close);
            // Hands the unlocked-item window to the EquipmentService created earlier in Build.
            // Without that service, GetComponentInChildren would return null and this assignment
            // would throw.
            services.GetComponentInChildren<EquipmentService>().unlockedWindow = unlocked;
        }

        /// <summary>
        /// Builds two 400x100 dialogue tooltips, the first at x -300 and the second at x 300, both
        /// at y -300. Each has an icon image and a text on a "back" child.
        /// </summary>
        static void DialoguesPanel(Transform ui)
        {
            var panel = Player.Build.Ui("dialogues-panel", ui).transform;
            for (int i = 0; i < 2; i++)
            {
                var tooltip = Player.Build.Ui("dialogue" + i, panel, 400, 100).AddComponent<UIDialogueTooltip>();
                tooltip.gameObject.AddComponent<Image>();
                tooltip.transform.localPosition = new Vector3(i == 0 ? -300 : 300, -300, 0);
                Player.Build.Image(Player.Build.Ui("icon", tooltip.transform).transform, "Image");
                Player.Build.Text(Player.Build.Ui("back", tooltip.transform).transform, "Text");
            }
        }

        /// <summary>
        /// Builds the briefing window: a header text, a description under "discription", four goal
        /// texts, and a start button that calls the panel's Close.
        /// </summary>
        static UIBriefingPanel BriefingPanel(Transform ui)
        {
            var panel = Player.Build.Window<UIBriefingPanel>("ui-briefing", ui);
            var main = Player.Build.Ui("main_container", panel.transform).transform;
            Player.Build.Text(Player.Build.Ui("header_text", main).transform, "Text");
            var container = Player.Build.Ui("container", main).transform;
            Player.Build.Text(Player.Build.Ui("discription", container).transform, "Text");
            var goals = Player.Build.Ui("goals", container).transform;
            for (int i = 0; i < 4; i++) Player.Build.Text(Player.Build.Ui("goal" + i, goals).transform, "Text");
            Player.Build.Button(panel.transform, "close", "ui.briefing.start", panel.Close);
            return panel;
        }

        /// <summary>
        /// Builds the win window: three "ui/win-star" images in order, the time and points texts,
        /// one puzzle-piece image, and map, restart and leaderboard buttons wired to the panel's
        /// own methods.
        /// </summary>
        static UIWinPanel WinPanel(Transform ui)
        {
            var panel = Player.Build.Window<UIWinPanel>("ui-win-panel", ui);
            var t = panel.transform;
            Player.Build.Ui("black-panel", t).AddComponent<CanvasGroup>();
            panel.stars = new[] { 1, 2, 3 }.Select(i => Player.Build.Image(t, "star" + i, "ui/win-star")).ToArray();
            Player.Build.Label(t, "header", "ui.winpanel.header");
            panel.currentTimeText = Player.Build.Text(t, "current-time");
            panel.bestTimeText = Player.Build.Text(t, "time-points");
            panel.bestResourcesText = Player.Build.Text(t, "resource-points");
            panel.allPointsText = Player.Build.Text(t, "all-points");
            panel.puzzleObjects = new[] { Player.Build.Image(t, "puzzle-piece", "ui/puzzle-piece").gameObject };
            Player.Build.Button(t, "map", "ui.winpanel.map", panel.ExitMap);
            Player.Build.Button(t, "restart", "ui.winpanel.restart", panel.Restart);
            Player.Build.Button(t, "leaderboard", "ui.winpanel.leaderboard", panel.Leaderboard);
            return panel;
        }

        /// <summary>
        /// The achievements popup shows a title and a description; its "ok" button calls Hide.
        /// </summary>
        static void AchievementsPanel(Transform ui)
        {
            var panel = Player.Build.Window<UIAchievementsPanel>("ui-achievements", ui);
            panel.titleText = Player.Build.Text(panel.transform, "title");
            panel.descriptionText = Player.Build.Text(panel.transform, "description");
            Player.Build.Button(panel.transform, "close", "ui.ok", panel.Hide);
        }

        static void PausePanel(Transform ui)
        {
            // The menu button is created with no click handler, and so are all six pause buttons;
            // PauseService receives those buttons through its fields.
            Player.Build.Button(ui, "ui-menu-button", "ui.pause.menu", null);
            var panel = Player.Build.Ui("ui-pause-panel", ui).transform;
            var pause = Service<PauseService>();
            pause.btnContinue = Player.Build.Button(panel, "continue", "ui.pause.continue", null);
            pause.btnOptions = Player.Build.Button(panel, "options", "ui.mainmenu.options", null);
            pause.btnRestart = Player.Build.Button(panel, "restart", "ui.pause.restart", null);
            pause.btnMap = Player.Build.Button(panel, "map", "ui.pause.map", null);
            pause.btnMenu = Player.Build.Button(panel, "menu", "ui.pause.mainmenu", null);
            pause.btnSkip = Player.Build.Button(panel, "skip", "ui.pause.skip", null);
        }

        /// <summary>
        /// Builds the help button, which has no click handler, and the guide window with an image,
        /// a header, a description, four page buttons numbered 0 to 3 and a close button that calls
        /// Hide.
        /// </summary>
        static void GuideWindow(Transform ui)
        {
            Player.Build.Button(Player.Build.Ui("guide-help", ui).transform, "help", "ui.guide.help", null);
            var window = Player.Build.Window<UIGuideWindow>("ui-guide", ui);
            window.guideImage = Player.Build.Image(window.transform, "image");
            window.header = Player.Build.Text(window.transform, "header");
            window.description = Player.Build.Text(window.transform, "description");
            window.buttons = new[] { 0, 1, 2, 3 }.Select(i => Player.Build.Button(window.transform, "page" + i, null, null)).ToArray();
            Player.Build.Button(window.transform, "close", "ui.close", window.Hide);
        }
    }
}
