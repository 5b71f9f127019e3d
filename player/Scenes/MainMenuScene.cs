/*
 * Builds the main menu scene: a camera, the scene object, and a 1280x800 canvas with its
 * background. A MainMenuController supplies the six menu buttons' actions, and a profile display
 * sits beside them. Every window is then added to the same canvas. Presentation.Menu is called
 * last because it looks up "background" and "main-menu/play" on the canvas by path. Column lays
 * out both the menu and most windows, stacking each item 50 units below the last.
 */
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>"mainmenu": the menu buttons, the profile name, and the menu's windows (profiles, modes, options, prompts, wallpapers).</summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            Player.Build.Camera();
            Player.Build.Object<uFrame.Kernel.Scene>("mainmenu-scene");
            var canvas = Player.Build.Ui("ui-canvas", null, 1280, 800).transform;
            Player.Build.Image(canvas, "background", "ui/mainmenu-background");

            var menu = Player.Build.Ui("main-menu", canvas).AddComponent<MainMenuController>();
            var m = menu.transform;
            // The whole menu column sits 500 units left of the canvas centre, and its buttons are
            // positioned relative to it.
            m.localPosition = new Vector3(-500, 0, 0);
            // Column sets the buttons from the top down: play lands at y=150, and each next one is
            // 50 lower, so exit ends at 150 - 5*50 = -100.
            Column(Player.Build.Button(m, "play", "ui.mainmenu.play", menu.LoadLevel),
                Player.Build.Button(m, "mode", "ui.mainmenu.mode", menu.ChangeDifficulty),
                Player.Build.Button(m, "options", "ui.mainmenu.options", menu.Options),
                Player.Build.Button(m, "wallpapers", "ui.mainmenu.wallpapers", menu.Wallpapers),
                Player.Build.Button(m, "credits", "ui.mainmenu.credits", menu.Credits),
                Player.Build.Button(m, "exit", "ui.mainmenu.exit", menu.Exit));

            var display = Player.Build.Ui("profile-display", canvas).AddComponent<UIProfileDisplay>();
            display.transform.localPosition = new Vector3(-500, 300, 0);
            Player.Build.Text(display.transform, "Text");
            // The change button sits 200 units right of the profile name's text and opens profile
            // selection through the display.
            Player.Build.Button(display.transform, "change", "ui.profile.change", display.SelectProfile).transform.localPosition = new Vector3(200, 0, 0);

            ProfileCreateWindow(canvas);
            ProfileSelectWindow(canvas);
            ModeSelectWindow(canvas);
            OptionsWindow(canvas);
            WallpapersWindow(canvas);
            MessageWindow(canvas);
            PromptWindow(canvas);
            // This must stay after the background image and the play button are created.
            // Presentation.Menu reads canvas.Find(...).gameObject on them, and a missing child
            // would make Find return null and throw.
            Presentation.Menu(canvas);
        }

        /// <summary>Puts the buttons one under another.</summary>
        static void Column(params Component[] items)
        {
            // This overwrites each item's localPosition, so any position set before the call is
            // lost. With four items the last lands at y = 150 - 3*50 = 0.
            for (int i = 0; i < items.Length; i++) items[i].transform.localPosition = new Vector3(0, 150 - i * 50, 0);
        }

        static void ProfileCreateWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIProfileCreateWindow>("ui-profile-create-window", canvas);
            var t = window.transform;
            Player.Build.Label(t, "header", "ui.profile.create.header");
            Column(Player.Build.Input(t, "name-input"),
                Player.Build.Button(t, "create", "ui.profile.create", window.Create),
                Player.Build.Button(t, "cancel", "ui.cancel", window.Cancel));
        }

        static void ProfileSelectWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIProfileSelectWindow>("ui-profile-select-window", canvas);
            var t = window.transform;
            Player.Build.Label(t, "header", "ui.profile.select.header");
            // The four profile slots are children of this list; each is 300x30 and 40 units below
            // the previous, at y=120, 80, 40 and 0.
            window.listTransform = Player.Build.Ui("list", t).transform;
            for (int i = 0; i < 4; i++)
            {
                var slot = Player.Build.Image(window.listTransform, "slot" + i);
                slot.rectTransform.sizeDelta = new Vector2(300, 30);
                slot.transform.localPosition = new Vector3(0, 120 - i * 40, 0);
                Player.Build.Text(slot.transform, "Text");
            }
            window.selectProfileButton = Player.Build.Button(t, "select", "ui.profile.select", window.OnSelect);
            window.createProfileButton = Player.Build.Button(t, "create", "ui.profile.create", window.OnCreate);
            window.removeProfileButton = Player.Build.Button(t, "remove", "ui.profile.remove", window.OnRemove);
            var cancel = Player.Build.Button(t, "cancel", "ui.cancel", window.Cancel);
            // Each button is paired with its index in a tuple, so the four sit in one row at
            // y=-150, at x = -180, -60, 60 and 180.
            foreach (var (button, i) in new[] { (window.selectProfileButton, 0), (window.createProfileButton, 1), (window.removeProfileButton, 2), (cancel, 3) })
            {
                button.transform.localPosition = new Vector3(-180 + i * 120, -150, 0);
            }
        }

        static void ModeSelectWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIModeSelectWindow>("ui-mode-select-window", canvas);
            var t = window.transform;
            Player.Build.Label(t, "header", "ui.mode.header");
            window.currentText = Player.Build.Text(t, "current");
            window.currentText.transform.localPosition = new Vector3(0, 180, 0);
            // Each lambda passes the chosen eGameMode as an int, so adding a mode means adding
            // both a button here and an enum value.
            Column(Player.Build.Button(t, "relax", "ui.mode.relax", () => window.SelectMode((int)eGameMode.RELAX)),
                Player.Build.Button(t, "challenge", "ui.mode.challenge", () => window.SelectMode((int)eGameMode.CHALLENGE)),
                Player.Build.Button(t, "superhard", "ui.mode.superhard", () => window.SelectMode((int)eGameMode.SUPERHARD)));
        }

        public static void OptionsWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIOptionsWindow>("ui-options-window", canvas);
            var t = window.transform;
            Player.Build.Label(t, "header", "ui.options.header");
            window.listTransform = Player.Build.Ui("list", t).transform;
            // One row is built under list, holding name and value texts and prev and next buttons
            // that have neither a label key nor an action.
            var row = Player.Build.Ui("row", window.listTransform).transform;
            Player.Build.Text(row, "name");
            Player.Build.Text(row, "value");
            Player.Build.Button(row, "prev", null, null);
            Player.Build.Button(row, "next", null, null);
            Column(Player.Build.Button(t, "apply", "ui.options.apply", window.Apply),
                Player.Build.Button(t, "close", "ui.close", window.Close));
        }

        static void WallpapersWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIWallpapersWindow>("ui-wallpapers-window", canvas);
            var t = window.transform;
            Player.Build.Label(t, "header", "ui.wallpapers.header");
            // The wallpaper buttons get no label key and pass 1, 2 and 3. This window's close
            // calls Hide, while the options window's calls Close.
            Column(Player.Build.Button(t, "wallpaper1", null, () => window.SetWallpaper(1)),
                Player.Build.Button(t, "wallpaper2", null, () => window.SetWallpaper(2)),
                Player.Build.Button(t, "wallpaper3", null, () => window.SetWallpaper(3)),
                Player.Build.Button(t, "close", "ui.close", window.Hide));
        }

        static void MessageWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIMessageWindow>("ui-message-window", canvas);
            window.messageText = Player.Build.Text(window.transform, "message");
            // The message text keeps its default place, and OK sits 100 units below it.
            Player.Build.Button(window.transform, "ok", "ui.ok", window.Ok).transform.localPosition = new Vector3(0, -100, 0);
        }

        public static void PromptWindow(Transform canvas)
        {
            var window = Player.Build.Window<UIPromptWindow>("ui-prompt-window", canvas);
            // Everything in the prompt hangs under an inner "window" child. Each of its texts is
            // named "Text" under a child called "list" or "StarsRest".
            var w = Player.Build.Ui("window", window.transform).transform;
            Player.Build.Text(Player.Build.Ui("list", w).transform, "Text");
            Player.Build.Text(Player.Build.Ui("StarsRest", w).transform, "Text");
            // Yes and no sit side by side, 60 units either side of centre and 100 below it.
            Player.Build.Button(w, "ok", "ui.yes", window.Ok).transform.localPosition = new Vector3(-60, -100, 0);
            Player.Build.Button(w, "cancel", "ui.no", window.Cancel).transform.localPosition = new Vector3(60, -100, 0);
        }
    }
}
