/*
 * Keeps the game's user options as static properties backed by UserProfileManager.storage, where
 * each setter both stores the value and applies it at once to the audio mixers, cursor or screen.
 * LoadOptions either re-applies saved values by assigning each property to itself or, on first
 * run, fills defaults from the settings ini and saves. It then honours the --display and
 * --windowed command-line switches. Option attributes on the properties let GetPossibleOptions
 * build bindings for an options menu by reflection. The coroutines at the end change monitor by
 * stepping the screen through several resolutions a frame apart.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using IniParser;
using IniParser.Model;
using GartaLin.Services;
using UnityEngine;
using System.Collections;
using System;
using GartaLin.Components;

namespace GartaLin.Classes 
{
    public static class OptionsManager 
    {
        /// <summary>
        /// Set true only at the very end of LoadOptions, so it signals that saved options have been
        /// applied.
        /// </summary>
        public static bool isLoaded = false;
        /// <summary>
        /// When true, Tutorial reads as false whatever value is stored.
        /// </summary>
        public static bool isTestMode = false;

        /// <summary>
        /// Stored on a 0–100 scale; the setter divides by 100 and converts with PreprocessVolume
        /// before writing the mixer's MusicVolume parameter, so 60 becomes -20.
        /// </summary>
        [VolumeOption("_OPTIONS_C_GAME", "_MUSIC_VOLUME")]
		public static float MusicVolume {
    		get => UserProfileManager.GetStorageFloat("music_volume");
    		set { UserProfileManager.storage["music_volume"] = value; 
    		Debug.Log("Change music volume: " + value); 
    		SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", PreprocessVolume(value / 100));}
    	}

        /// <summary>
        /// Only stored; unlike the other volumes, this setter touches no mixer.
        /// </summary>
        [VolumeOption("_OPTIONS_C_GAME", "_COMMON_VOLUME")]
        public static float CommonVolume {
            get => UserProfileManager.GetStorageFloat("common_volume");
            set { UserProfileManager.storage["common_volume"] = value; 
            }
        }

        /// <summary>
        /// Same 0–100 to mixer-level conversion as MusicVolume, written to the SFXVolume parameter.
        /// </summary>
        [VolumeOption("_OPTIONS_C_GAME", "_SFX_VOLUME")]
        public static float SFXVolume
        {
            get => UserProfileManager.GetStorageFloat("sfx_volume");
            set { UserProfileManager.storage["sfx_volume"] = value;
            SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("SFXVolume", PreprocessVolume(value / 100)); }
        }

        [BoolOption("_OPTIONS_C_GAME", "_SOUND_ENABLED")]
        public static bool SoundEnabled 
        {
            get => UserProfileManager.GetStorageBool("sound_enabled");
            set {
                UserProfileManager.storage["sound_enabled"] = value; 
                
                // Disabling mutes both parameters at -80; enabling recomputes them from the stored
                // volumes rather than restoring earlier mixer values.
                if (!value)
                {
                    SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", -80);
                    SoundManager.GetInstance().sfxMixer.audioMixer.SetFloat("SFXVolume", -80);
                }
                else
                {
                    SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", PreprocessVolume(MusicVolume / 100));
                    SoundManager.GetInstance().sfxMixer.audioMixer.SetFloat("SFXVolume", PreprocessVolume(SFXVolume / 100));
                }
            }
        }
        
        [BoolOption("_OPTIONS_C_GAME", "_TUTORIAL_ENABLED")]
        public static bool Tutorial
        {
            get => (UserProfileManager.GetStorageBool("tutorial") && !OptionsManager.isTestMode);
            set { UserProfileManager.storage["tutorial"] = value; }
        }

        [BoolOption("_OPTIONS_C_GAME", "_SYSTEM_CURSOR")]
        public static bool SystemCursor
        {
            get => UserProfileManager.GetStorageBool("systemcursor");
            set
            {
                UserProfileManager.storage["systemcursor"] = value;
                // True hands back the operating system cursor through a null texture; false loads
                // the game's cursor texture from Resources and draws it in software with the given
                // hotspot.
                if (value)
                {
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                }
                else
                {
                    Cursor.SetCursor(Resources.Load("Cursor/mouse_cursor") as Texture2D, new Vector2(0.22f, 0.93f), CursorMode.ForceSoftware);
                }
            }
        }

        /// <summary>
        /// True only when the size is strictly narrower than the current screen and at least 151
        /// pixels shorter. E.g. on a 1366x768 screen the height must be below 618, so 1024x600 fits
        /// but 1024x768 does not.
        /// </summary>
        public static bool IsResolutionFit(int width, int height)
        {
            return Screen.currentResolution.width > width && (Screen.currentResolution.height - 150) > height;
        }

        [FullscreenOption("_OPTIONS_C_VIDEO", "_OPTION_FULLSCREEN")]
        public static bool Fullscreen
        {
            get => UserProfileManager.GetStorageBool("Fullscreen");
            set {
                // Going fullscreen takes the last size Screen.resolutions lists; if that list is
                // empty, only the flag is stored.
                if (value)
                {
                    var resolution = Screen.resolutions;
                    if (resolution.Length > 0)
                    {
                        Screen.SetResolution(resolution.Last().width, resolution.Last().height, value);
                    }
                }
                else
                {
                    var fromResolution = Screen.currentResolution;
                    var commonResolutions = new Resolution[]
                    {
                        new Resolution() {width = 800, height = 600},
                        new Resolution() {width = 1024, height = 600},
                        new Resolution() {width = 1024, height = 768},
                        new Resolution() {width = 1280, height = 800},
                        new Resolution() {width = 1280, height = 1024},
                    };
                    // Scans from the bottom of the list upward and applies the first size that
                    // fits; on a 1366x768 screen that is 1024x600. If none fits, the window size
                    // stays as it was.
                    for (int i = commonResolutions.Length - 1; i >= 0; i--)
                    {
                        if (IsResolutionFit(commonResolutions[i].width, commonResolutions[i].height))
                        {
                            Screen.SetResolution(commonResolutions[i].width, commonResolutions[i].height, value);
                            break;
                        }
                    }
                }
                // Stored after the screen change in both branches, so the saved flag follows the
                // request even when no size was applied.
                UserProfileManager.storage["Fullscreen"] = value;
            }
        }

        [DisplayOption("_OPTIONS_C_VIDEO", "_OPTION_DISPLAY")]
        public static int DisplayNumber
        {
            get => UserProfileManager.GetStorageInt("DisplayNumber");
            // Only stored; nothing in this setter moves the window to another display.
            set
            {
                UserProfileManager.storage["DisplayNumber"] = value;
            }
        }

        [ResolutionOption("_OPTIONS_C_VIDEO", "_OPTION_RESOLUTION")]
    	public static string Resolution 
       	{ 
       		get 
       		{
       			string result = UserProfileManager.GetStorageString("Resolution");
       			// With nothing stored, reports the current window size in the same WIDTHxHEIGHT
       			// form the setter parses.
       			if (string.IsNullOrEmpty(result))
       			{
       				result = Screen.width + "x" + Screen.height;
       			}
                return result;
       		}
       		set {
    			// Expects "WIDTHxHEIGHT", e.g. "1920x1080" gives 1920 and 1080; a string without
    			// 'x' or with non-numeric parts throws before anything is stored. The current
    			// fullscreen state is kept.
    			var parsed = value.Split('x');
                int x = int.Parse(parsed[0]);
                int y = int.Parse(parsed[1]);
                Screen.SetResolution(x, y, Screen.fullScreen);
                UserProfileManager.storage["Resolution"] = value;
       		}
    	}

        /// <summary>
        /// An explicit static constructor, even an empty one, makes C# run the class's static
        /// initialization at first use of the type.
        /// </summary>
        static OptionsManager() {}

        /// <summary>
        /// Every assignment goes through a property setter, so defaults are applied as well as
        /// stored. Volumes come from the Settings section of Profile/settings.ini with 80 as the
        /// fallback; the display index falls back to 0.
        /// </summary>
        public static void ResetToDefaultOptions()
        {
            var parser = new FileIniDataParser();
            var ini = new IniDataAcessor(parser.ReadFile("Profile/settings.ini"));
            MusicVolume = ini.GetFloat("Settings", "MusicVolume", 80f);
            CommonVolume = ini.GetFloat("Settings", "CommonVolume", 80f);
            SFXVolume = ini.GetFloat("Settings", "SFXVolume", 80f);
            var resolutions = Screen.resolutions;
            var resolution =  new Resolution()
            {
                height = ini.GetInt("Settings", "ResolutionHeight", resolutions.Last().height), 
                width = ini.GetInt("Settings", "ResolutionWidth", resolutions.Last().width)
            };
            // The resolution is set to the current screen size first, and Fullscreen = true then
            // replaces it with the last listed size. SoundEnabled comes after the volumes so the
            // mixers end at the new levels.
            Resolution = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
            Fullscreen = true;
            Tutorial = true;
            SoundEnabled = true;
            SystemCursor = false;
            DisplayNumber = ini.GetInt("Settings", "Display", 0);
        }

    	public static void LoadOptions()
    	{
            var manager = UserProfileManager.GetInstance();

            // Assigning each property to itself runs its setter, which re-applies the stored value
            // to the mixers, cursor and screen. SoundEnabled comes after the volumes, so a
            // disabled sound setting mutes what the volume setters just wrote.
            if (UserProfileManager.storage.ContainsKey("options_initialized"))
            {
                Debug.Log("Load saved options!");
                Debug.Log(MusicVolume);
                MusicVolume = MusicVolume;
                CommonVolume = CommonVolume;
                SFXVolume = SFXVolume;
                // The resolution comes from the current screen, not the stored string, and the
                // Fullscreen assignment after it may change the size again.
                Resolution = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
                Fullscreen = Fullscreen;
                DisplayNumber = DisplayNumber;
                Tutorial = Tutorial;
                SoundEnabled = SoundEnabled;
                SystemCursor = SystemCursor;
            }
            else
            {
                // First run: mark options as initialized, fill in defaults and persist them.
                UserProfileManager.storage["options_initialized"] = true;
                ResetToDefaultOptions();
                SaveOptions();
            }

            var args = System.Environment.GetCommandLineArgs();
            if (args != null)
            {
                for(int i = 0; i < args.Length; i++)
                {
                    // StartsWith means any argument beginning with --display matches; the
                    // following argument must parse as an integer or the pair is ignored. E.g.
                    // "--display 1" stores 1 and saves.
                    if (args[i].StartsWith("--display") && i + 1 < args.Length)
                    {
                        int display = 0;
                        if (int.TryParse(args[i + 1], out display))
                        {
                            DisplayNumber = display;
                           UserProfileManager.GetInstance().Save();
                        }
                    }

                    // Forces the windowed size chosen by the Fullscreen setter and saves it.
                    if (args[i] == "--windowed")
                    {
                        Fullscreen = false;
                        UserProfileManager.GetInstance().Save();
                    }
                }
            }

            isLoaded = true;
    	}

        public static void SaveOptions()
        {
            UserProfileManager.GetInstance().Save();
        }

        /// <summary>
        /// Reflects over public static properties and returns one OptionBinding per
        /// BaseOption-derived attribute, so a property with two option attributes appears twice. A
        /// null or empty tag returns all of them; otherwise only attributes whose GetTag matches
        /// are kept. Order follows what reflection returns.
        /// </summary>
        public static OptionBinding[] GetPossibleOptions(string tag = null)
        {
            List<OptionBinding> result = new List<OptionBinding>();
            var type = typeof(OptionsManager);
            PropertyInfo[] options = type.GetProperties(BindingFlags.Public | BindingFlags.Static);
            foreach (PropertyInfo property in options)
            {
                object[] attributes = property.GetCustomAttributes(typeof(BaseOption), true);
                foreach (object attr in attributes)
                {
                    if (attr is BaseOption)
                    {
                        if (string.IsNullOrEmpty(tag) || tag == (attr as BaseOption).GetTag()) {
                            result.Add(new OptionBinding(property, attr as BaseOption, type));
                        }
                    }
                }
            }

            return result.ToArray();
        }

        public static void SetMonitorIndex(int newMonitorIndex)
        {
            // Acts only when the index differs from the saved UnitySelectMonitor preference and
            // the game is fullscreen; in windowed mode nothing changes, not even the preference.
            // The resolution then becomes that display's native size, and an index outside
            // Display.displays throws.
            if (PlayerPrefs.GetInt("UnitySelectMonitor", 0) != newMonitorIndex)
            {
                if (Fullscreen)
                {
                    PlayerPrefs.SetInt("UnitySelectMonitor", newMonitorIndex);
                    Display d = Display.displays[newMonitorIndex];
                    int resWidth = d.systemWidth;
                    int resHeight = d.systemHeight;
                    Resolution = resWidth + "x" + resHeight;
                }
            }
        }

        /// <summary>
        /// Coroutine run through StartCoroutine. After one frame it remembers the resolution; with
        /// several displays in fullscreen it visits the other display first (0, or 1 when idx is 0)
        /// and then idx, running SwitchDisplay after each, e.g. idx 2 goes to 0 then 2. The
        /// remembered resolution is restored one frame after.
        /// </summary>
        public static IEnumerator FalloffSwitching(int idx)
        {
            yield return null;
            string storedResolution = Resolution;
            if (Display.displays.Length > 1 && Screen.fullScreen)
            {
                int switchIdx = idx != 0 ? 0 : 1;
                PlayerPrefs.SetInt("UnitySelectMonitor", switchIdx);
                Display d = Display.displays[switchIdx];
                int resWidth = d.systemWidth;
                int resHeight = d.systemHeight;
                Resolution = resWidth + "x" + resHeight;
                yield return SwitchDisplay(switchIdx);
                switchIdx = idx;
                PlayerPrefs.SetInt("UnitySelectMonitor", switchIdx);
                d = Display.displays[switchIdx];
                resWidth = d.systemWidth;
                resHeight = d.systemHeight;
                Resolution = resWidth + "x" + resHeight;
                yield return SwitchDisplay(switchIdx);
            }
            yield return null;
            Resolution = storedResolution;
        }

        /// <summary>
        /// Waits two frames, then sets, one frame apart, the display's native size, a fixed
        /// 1024x768, and finally the resolution read before these changes.
        /// </summary>
        public static IEnumerator SwitchDisplay(int idx)
        {
            yield return null;
            yield return null;
            string storedResolution = Resolution;
                    yield return null;
            Resolution = Display.displays[idx].systemWidth + "x" + Display.displays[idx].systemHeight;
                    yield return null;
            Resolution = "1024x768";
                    yield return null;
            Resolution = storedResolution;
                    yield return null;
        }

        /// <summary>
        /// Turns a 0–1 fraction into a mixer level in two linear pieces: 0–0.2 maps to -80..-40 and
        /// 0.2–1 maps to -40..0. E.g. 0.1 gives -60 and 0.6 gives -20.
        /// </summary>
        public static float PreprocessVolume(float volume)
        {
            if (volume > 0.2f)
            {
                return Remap(volume, 0.2f, 1f, -40f, 0f);
            }

            return Remap(volume, 0f, 0.2f, -80f, -40f);

        }

        /// <summary>
        /// Linear mapping from [low1, high1] onto [low2, high2] with no clamping, so inputs outside
        /// the range extrapolate; 1.5 in the upper piece gives 25.
        /// </summary>
        private static float Remap(float value, float low1, float high1, float low2, float high2)
        {
            return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
        }
    }
}
