/*
 * Stores player profiles and global settings as binary files under the local application-data
 * folder. profiles.dat holds the list of profile names. Each profile is written whole to
 * profile.dat inside a folder named by GetHash of its name, and the static settings table goes to
 * settings.dat. A UserProfile keeps all progress in one Hashtable of string keys and boxed values,
 * and its getters return 0, false, empty or default when a key is missing. UserProfileManager is
 * reached through GetInstance and loads everything in its constructor; changes reach disk only
 * when Save runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using GartaLin.Utils;

namespace GartaLin.Classes
{
    /// <summary>
    /// Save passes the whole object, storage table included, to BinarySerializer.Serialize.
    /// </summary>
    [Serializable]
    public class UserProfile
    {
        /// <summary>
        /// SelectProfile clears this flag on every other profile, and GetCurrentProfile returns the
        /// first profile that has it.
        /// </summary>
        public bool selected;
        public string name;

        /// <summary>
        /// The getters cast the stored object straight to the type they expect, so reading a key
        /// that holds another type throws InvalidCastException.
        /// </summary>
        public Hashtable storage = new Hashtable();

        public UserProfile(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Puts the fixed text "NO_PREFIX" in front of every key, e.g. castle part 3 becomes
        /// "NO_PREFIXcastle_3".
        /// </summary>
        public string MODE_PREFIX(string key)
        {
            return "NO_PREFIX" + key;
        }

        public void SetMoveMapForward(bool flag)
        {
            storage["move_map_forward"] = flag;
        }

        public bool GetMoveMapForward()
        {
            return GetStorageBool("move_map_forward");
        }

        public bool IsCastlePartOpened(int part)
        {
            var key = MODE_PREFIX(string.Format("castle_{0}", part));
            // Only whether the key exists is checked; the stored value is never read.
            return storage.ContainsKey(key);
        }

        public void SetCastlePartOpened(int part)
        {
            var key = MODE_PREFIX(string.Format("castle_{0}", part));
            storage[key] = true;
        }

        public int GetTime(int level)
        {
            // The key name comes from ScoreService. A level with no record returns 0.
            var key = MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(level));
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        public bool IsNeedOpenCastle()
        {
            return false;
        }

        public void UnlockAchievement(string name)
        {
            storage["ac_" + name] = true;
        }

        public bool IsAchievementUnlocked(string name)
        {
            return storage.ContainsKey("ac_" + name);
        }

        public int GetStars(int level)
        {
            return GetStorageObject<int>(MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(level)));
        }

        public int GetScore(int level)
        {
            var key = MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level));
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        public void SetPuzzleCollected(string partId)
        {
            storage["puzzle_" + partId] = true;
        }

        /// <summary>
        /// A level counts as passed as soon as a best-points record exists, whatever its value.
        /// </summary>
        public bool IsLevelPassed(int level)
        {
            var key = MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level));
            return storage.ContainsKey(key);
        }

        public bool IsWorldUnlocked(int i)
        {
            // Indexes below 1, e.g. 0 or -5, are always unlocked. Any other world needs the flag
            // written by UnlockWorld.
            if (i < 1) return true;
            return storage.ContainsKey(MODE_PREFIX("world_unlocked_" + i));
        }

        public eGameMode GetGameMode()
        {
            // When no mode has been stored this returns 0 cast to eGameMode.
            return (eGameMode)GetStorageInt("gamemode");
        }

        public bool IsPuzzleCollected(string partId)
        {
            // Unlike castle parts, the key must exist and also hold true.
            return storage.ContainsKey("puzzle_" + partId) && (bool)storage["puzzle_" + partId] == true;
        }

        public bool IsPuzzleCompleted(int puzzleNumber)
        {
            var key = "puzzle_completed_" + puzzleNumber;
            return storage.Contains(key) && (bool)storage[key];
        }

        public void SetPuzzleCompleted(int puzzleNumber)
        {
            var key = "puzzle_completed_" + puzzleNumber;
            storage[key] = true;
        }

        public void SetGameMode(eGameMode mode)
        {
            storage["gamemode"] = (int)mode;
        }

        public void UnlockWorld(int i)
        {
            storage[MODE_PREFIX("world_unlocked_" + i)] = true;
            // Save rewrites the name list, every profile and the settings, not only this profile.
            UserProfileManager.GetInstance().Save();
        }

        public string GetDirectory()
        {
            // For a profile named "ab" the hash is 19442, so the path is the save folder followed
            // by "19442/".
            return UserProfileManager.GetSaveDirectory() +
                   UserProfileManager.GetHash(name) +
                   "/";
        }


        public float GetStorageFloat(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (float)storage[key];
            }
            return 0f;
        }

        public int GetStorageInt(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        public bool GetStorageBool(string key)
        {
            return storage.ContainsKey(key) && (bool)storage[key];
        }

        /// <summary>
        /// Counters use the event name itself as key, with no prefix, and start at 0.
        /// </summary>
        public int GetCounter(string ev)
        {
            var num = 0;
            if (storage.ContainsKey(ev))
            {
                num = (int)storage[ev];
            }
            return num;
        }

        public void IncreaseCounter(string ev, int count)
        {
            var num = 0;
            if (storage.ContainsKey(ev))
            {
                num = (int)storage[ev];
            }
            // The count may be negative. Calling IncreaseCounter("x", 2) twice on a fresh profile
            // stores 4.
            storage[ev] = num + count;
        }

        public string GetStorageString(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (string)storage[key];
            }
            return string.Empty;
        }

        public T GetStorageObject<T>(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (T)storage[key];
            }
            return default(T);
        }

        internal void SetSpellUsed(eSpellType spellType)
        {
            // The key is the bare enum name, which IsAllSpellsUsed reads back.
            storage[spellType.ToString()] = true;
        }

        internal bool IsAllSpellsUsed()
        {
            // True only when all six listed spell types have been marked with SetSpellUsed.
            return
                GetStorageBool(eSpellType.BAG_BONUS.ToString()) &&
                GetStorageBool(eSpellType.BONUS_WORKER.ToString()) &&
                GetStorageBool(eSpellType.FAST_RESOURCES_OUTPUT.ToString()) &&
                GetStorageBool(eSpellType.FREEZE_TIME.ToString()) &&
                GetStorageBool(eSpellType.INSTANT_RESTORE.ToString()) &&
                GetStorageBool(eSpellType.RUN_FAST.ToString());
        }
    }

    public class UserProfileManager
    {
        /// <summary>
        /// Assigned by the constructor, which is how GetInstance gets the manager it just built.
        /// </summary>
        public static UserProfileManager instance = null;
        
        /// <summary>
        /// Settings shared by all profiles. The constructor fills it from settings.dat and Save
        /// writes it back.
        /// </summary>
        public static Hashtable storage = new Hashtable();
        public UserProfile[] profiles = new UserProfile[0];

        public UserProfileManager()
        {
            // instance is set before loading, so a call to GetInstance made while loading does not
            // build a second manager.
            instance = this;
            if (System.IO.File.Exists(GetSaveDirectory() + "profiles.dat"))
            {
                if (BinarySerializer.CheckDeserialize(GetSaveDirectory() + "profiles.dat"))
                {
                    var profilesNames = BinarySerializer.Deserialize(GetSaveDirectory() + "profiles.dat") as string[];
                    if (profilesNames != null)
                    {
                        profiles = new UserProfile[profilesNames.Length];
                        for (int i = 0; i < profilesNames.Length; i++)
                        {
                            // e.g. "<save folder>19442/profile.dat". GetSaveDirectory ends with a
                            // slash, so plain concatenation works.
                            var file = GetSaveDirectory() + System.IO.Path.Combine(GetHash(profilesNames[i]), "profile.dat");
                            if (BinarySerializer.CheckDeserialize(file))
                            {
                                
                                profiles[i] = BinarySerializer.Deserialize(file) as UserProfile;
                            }
                            else
                            {
                                // A profile file that fails the check is replaced by a fresh,
                                // empty profile with the same name.
                                profiles[i] = new UserProfile(profilesNames[i]);
                            }
                        }
                    }
                    else
                    {
                        // A name list of an unexpected type deletes the whole save folder,
                        // settings included.
                        Clear();
                    }
                }
            }
            if (System.IO.File.Exists(GetSaveDirectory() + "settings.dat"))
            {
                if (BinarySerializer.CheckDeserialize(GetSaveDirectory() + "settings.dat"))
                {
                    storage = BinarySerializer.Deserialize(GetSaveDirectory() + "settings.dat") as Hashtable;
                }
                else
                {
                    storage = new Hashtable();
                }
            }
        }


        public static string GetSaveDirectory()
        {
            var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // Creates the folder when it is missing, so every path built from this method points
            // into an existing directory.
            path = System.IO.Path.Combine(path, "SoltaFen/AliciaQuatermain3_CE/");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }

        public int GetCurrentProfileIndex()
        {
            for (var i = 0; i < profiles.Length; i++)
            {
                if (profiles[i].selected)
                {
                    return i;
                }
            }
            // Falls back to 0 when nothing is selected, even for an empty array, matching
            // GetCurrentProfile's fallback to the first profile.
            return 0;
        }

        public void RemoveProfile(int idx)
        {
            // Directory.Delete without recursion throws if the folder still holds files, so
            // profile.dat is removed first.
            System.IO.File.Delete(GetSaveDirectory() + System.IO.Path.Combine(GetHash(profiles[idx].name), "profile.dat"));
            System.IO.Directory.Delete(System.IO.Path.Combine(GetSaveDirectory(), GetHash(profiles[idx].name)));
            var list = new List<UserProfile>(profiles);
            list.RemoveAt(idx);
            profiles = list.ToArray();
            // Writes profiles.dat again without the removed name.
            Save();
        }

        public void CreateProfile(string name)
        {
            var profile = new UserProfile(name);
            // The folder has to exist before Save writes profile.dat into it. The new profile goes
            // at the end of the array and is not selected.
            System.IO.Directory.CreateDirectory(profile.GetDirectory());
            Array.Resize(ref profiles, profiles.Length + 1);
            profiles[profiles.Length - 1] = profile;
            Save();
        }

        public void Save()
        {
            var profilesNames = new string[profiles.Length];
            for (var i = 0; i < profilesNames.Length; i++)
            {
                profilesNames[i] = profiles[i].name;
            }
            // Names are written in array order, which the constructor uses to rebuild the array on
            // the next load.
            BinarySerializer.Serialize(GetSaveDirectory() + "profiles.dat", profilesNames);
            for (var j = 0; j < profiles.Length; j++)
            {
                BinarySerializer.Serialize(
                    GetSaveDirectory() + System.IO.Path.Combine(GetHash(profiles[j].name), "profile.dat"),
                    profiles[j]);
            }
            BinarySerializer.Serialize(GetSaveDirectory() + "settings.dat", storage);
        }

        /// <summary>
        /// Returns the selected profile, otherwise the first one, otherwise a new profile named
        /// "test" (created and saved) when forceCreate is true, otherwise null.
        /// </summary>
        public UserProfile GetCurrentProfile(bool forceCreate=true)
        {
            for (var i = 0; i < profiles.Length; i++)
            {
                if (profiles[i].selected)
                {
                    return profiles[i];
                }
            }
            if (profiles.Length > 0)
            {
                return profiles[0];
            }
            if (forceCreate)
            {
                CreateProfile("test");
                return profiles[0];
            }
            return null;
        }

        public static string GetHash(string profileName)
        {
            // Starts at 17, then for each character multiplies by 31 and adds its code, wrapping
            // on overflow. For "ab": 17*31+97=624, then 624*31+98=19442.
            var num = profileName.Aggregate(17, (hash, c) => unchecked(hash * 31 + c));
            // A negative result is written without its sign.
            return num >= 0 ? num.ToString() : (-num).ToString();
        }

        public void Reload()
        {
            // Replaces the profile array from disk. Unlike the constructor, it does not reload the
            // static settings table.
            if (System.IO.File.Exists(GetSaveDirectory() + "profiles.dat"))
            {
                var profilesNames = BinarySerializer.Deserialize(GetSaveDirectory() + "profiles.dat") as string[];
                profiles = new UserProfile[profilesNames.Length];
                for (int i = 0; i < profilesNames.Length; i++)
                {
                    profiles[i] = BinarySerializer.Deserialize(
                        GetSaveDirectory() + System.IO.Path.Combine(GetHash(profilesNames[i]), "profile.dat")) as UserProfile;
                }
            }
        }

        public UserProfile GetProfile(string name)
        {
            for (int i = 0; i < profiles.Length; i++)
            {
                // The match ignores case, so "Bob" finds "bob". Null is returned when no name
                // matches.
                if (profiles[i].name.ToLower() == name.ToLower())
                {
                    return profiles[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Only the in-memory flags change. Save must run for them to persist.
        /// </summary>
        public void SelectProfile(UserProfile profile)
        {
            for (int i = 0; i < profiles.Length; i++)
            {
                if (profiles[i] == profile)
                {
                    profile.selected = true;
                }
                else
                {
                    profiles[i].selected = false;
                }
            }
        }

        public void Clear()
        {
            // Deletes the save folder recursively and empties the list. The static settings table
            // stays in memory until it is overwritten.
            System.IO.Directory.Delete(GetSaveDirectory(), true);
            profiles = new UserProfile[0];
        }

        public static UserProfileManager GetInstance()
        {
            if (instance == null)
            {
                new UserProfileManager();
            }
            return UserProfileManager.instance;
        }

        /// <summary>
        /// These static getters work like the UserProfile getters, but over the global settings
        /// table.
        /// </summary>
        public static float GetStorageFloat(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (float)storage[key];
            }
            return 0f;
        }

        public static int GetStorageInt(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (int)storage[key];
            }
            return 0;
        }

        public static bool GetStorageBool(string key)
        {
            return storage.ContainsKey(key) && (bool)storage[key];
        }

        public static string GetStorageString(string key)
        {
            if (storage.ContainsKey(key))
            {
                return (string)storage[key];
            }
            return string.Empty;
        }
    }
}
