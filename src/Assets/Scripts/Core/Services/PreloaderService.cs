/*
 * Runs the loading screen that covers scene changes and keeps one instance alive across scenes.
 * Awake sets up the first instance by finding the preloader panel, progress bar and fade image,
 * and it destroys any later copy. Start loads options and opens the main menu. LoadScene picks a
 * random hint and starts a coroutine: fade to black, tear down the uFrame kernel, load the scene
 * asynchronously while filling the progress bar, wait for the new kernel, then fade the panel
 * away. Update compares the screen's fullscreen state with the saved option on timer ticks.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GartaLin.Classes;
using GartaLin.Components;
using UnityEngine.UI;
using uFrame.Kernel;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using GartaLin.Utils;

namespace GartaLin.Services
{
    public class PreloaderService : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first Awake; later copies destroy themselves, so instance points at the
        /// surviving one.
        /// </summary>
        private static PreloaderService _instance = null;
        private static string SceneToLoad = "mainmenu";
        public Text versionText;

        private Transform preloaderTransform;
        private Image preloaderProgress;
        private Image fader;
        private CanvasGroup group;
        private AssetBundle guideBundle;

		/// <summary>
		/// Limits the fullscreen check in Update to ticks of this timer instead of every frame.
		/// </summary>
		private Timer timer = new Timer(0.5f);
		
        public static PreloaderService instance
        {
            get { return PreloaderService._instance; }
        }

        public void Awake()
        {
            // The version label appears only when both files exist, and it shows the whole text of
            // the version file.
            if (File.Exists(PathUtils.GetPath("console.txt")) && File.Exists(PathUtils.GetPath("version.txt")))
            {
                versionText.text = string.Format("Ver. {0}", File.ReadAllText(PathUtils.GetPath("version.txt")));
                versionText.gameObject.SetActive(true);
            }

            if (!Application.isEditor)
            {
                // Builds cap the frame rate at 60, while -1 in the editor uses the platform
                // default.
                Application.targetFrameRate = 60;
            }
            else
            {
                Application.targetFrameRate = -1;
            }

            TranslationsDataBase.SelectLanguage();

            // A second instance destroys its own GameObject; only the first keeps the UI
            // references and is kept alive across scene loads.
            if (PreloaderService._instance != null)
            {
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                PreloaderService._instance = this;
                this.preloaderTransform = GameObject.Find("preloader-panel").transform;
                this.preloaderProgress = this.preloaderTransform.FindChild("preloader-progress-front").GetComponent<Image>();
                this.preloaderTransform.gameObject.SetActive(true);
                this.fader = GameObject.Find("preloader-fade").GetComponent<Image>();
                this.fader.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                this.group = this.preloaderTransform.gameObject.GetComponent<CanvasGroup>();

                GameObject.DontDestroyOnLoad(this.gameObject);

                // The guide bundle is loaded only in built players and only if the file exists, so
                // in every other case GetGuide returns null.
                if (!Application.isEditor)
                {
                    var file = System.IO.Path.Combine(Application.streamingAssetsPath, "guides");
                    if (File.Exists(file))
                    {
                        this.guideBundle = AssetBundle.LoadFromFile(file);
                    }
                }
            }
        }

        public GuideAsset GetGuide(int levelNum)
        {
            if (this.guideBundle != null)
            {
                // Guide assets are named by level number; for example, level 5 loads the asset
                // named "5".
                return this.guideBundle.LoadAsset<GuideAsset>(levelNum.ToString());
            }

            return null;
        }

        public void Start()
        {
            if (!OptionsManager.isLoaded)
            {
                OptionsManager.LoadOptions();
            }

            if (!string.IsNullOrEmpty(SceneToLoad))
            {
                // The first load passes fadeTransition false, so the panel appears without fading.
                this.LoadScene("mainmenu", false);
            }

            else
            {
                this.preloaderTransform.gameObject.SetActive(false);
            }
        }

        public void LoadScene(string scene, bool fadeTransition = true)
        {
            this.SetupRandomHint();

            this.StartCoroutine(this.LoadSceneCoroutine(scene, fadeTransition));
        }

        public void SetupRandomHint()
        {
            // The integer overload excludes the upper bound, so hint keys 0 through 12 are used.
            var rnd = Random.Range(0, 13);
            var hintText = this.transform.FindChild("preloader-panel/preloader-hint").GetComponent<Text>();
            hintText.text = TR._(string.Format("ui.preloader.hint.{0}", rnd));
        }


        private IEnumerator FadeIn(float speed = 1.0f)
        {
            // Alpha rises by speed per second of frame time and is clamped so the last frame is
            // fully opaque; at speed 3 the fade takes about a third of a second.
            float state = 0.0f;
            while (state < 1.0f)
            {
                state += Time.deltaTime * speed;
                if (state > 1.0f)
                {
                    state = 1.0f;
                }
                fader.color = new Color(0.0f, 0.0f, 0.0f, state);
                yield return null;
            }
        }

        private IEnumerator FadeOut(float speed = 1.0f)
        {
            float state = 1.0f;
            while (state > 0.0f)
            {
                state -= Time.deltaTime * speed;
                if (state < 0.0f)
                {
                    state = 0.0f;
                }
                fader.color = new Color(0.0f, 0.0f, 0.0f, state);
                yield return null;
            }
        }

        private IEnumerator LoadSceneCoroutine(string scene, bool fadeTransition)
        {
            this.fader.gameObject.SetActive(true);
            this.preloaderTransform.gameObject.SetActive(true);
            this.preloaderProgress.fillAmount = 0.0f;
            // The panel starts transparent, so the first fade darkens the old scene before the
            // loading panel shows.
            this.group.alpha = 0.0f;

            if (fadeTransition)
            {
                yield return this.StartCoroutine(this.FadeIn(3.0f));
            }
            
            Cursor.visible = false;
            
            // The panel is revealed under full black, and the fade-out that follows uncovers it.
            this.group.alpha = 1.0f;

            if (uFrameKernel.Instance != null)
            {
                // The current kernel is torn down behind the black screen; the wait below then
                // watches for the next scene's kernel to report loaded.
                uFrameKernel.DestroyKernel();
            }
            
            if (fadeTransition)
            {
                yield return this.StartCoroutine(this.FadeOut(3.0f));
            }

            if (scene == UIGlobalMapWindow.GetMapScene())
            {
                // VSync is turned on only for the map scene and off for every other scene.
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }

            AsyncOperation op = SceneManager.LoadSceneAsync(scene);
            while (!op.isDone)
            {
                // The fill follows the load operation's progress each frame until the operation
                // reports done.
                this.preloaderProgress.fillAmount = op.progress;
                yield return null;
            }

            var sceneInstance = FindObjectOfType<uFrame.Kernel.Scene>();
            if (sceneInstance != null)
            {
                // Scenes that contain a uFrame Scene component also wait until the kernel is
                // loaded; scenes without one skip this wait.
                while (!uFrameKernel.IsKernelLoaded)
                {
                    yield return null;
                }
            }

            while (this.preloaderProgress.fillAmount < 1.0f)
            {
                // The bar is then topped up by 0.01 per frame; for example, from 0.9 it takes
                // about ten frames to reach 1.
                this.preloaderProgress.fillAmount += 0.01f;
                yield return null;
            }

            if (fadeTransition)
            {
                yield return this.StartCoroutine(this.FadeIn(3.0f));
            }

            // The panel is hidden and the cursor restored while the screen is black, and the
            // fade-out then reveals the new scene.
            this.group.alpha = 0.0f;
            Cursor.visible = true;

            if (fadeTransition)
            {
                yield return this.StartCoroutine(this.FadeOut(3.0f));
            }

            this.preloaderTransform.gameObject.SetActive(false);
            this.fader.gameObject.SetActive(false);
        }
		
		public void Update()
		{
			if (OptionsManager.isLoaded)
    		{
		        // Checked only on timer ticks and only after options are loaded, so the comparison
		        // uses the saved setting.
		        if (timer.Tick())
		        {
			        if (Screen.fullScreen != OptionsManager.Fullscreen)
			        {
				        OptionsManager.Fullscreen = OptionsManager.Fullscreen;
			        }
		        }
	        }
		}
    }
}
