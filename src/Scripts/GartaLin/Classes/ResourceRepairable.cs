/*
 * Models an object repaired in steps, where each child transform is one visual level and only the
 * child for the current level is active. KernelLoaded collects the children and shows the starting
 * level. Each finished task raises the level and reloads config, which is keyed per level. Only
 * reaching the last child runs the base finish, which grants score and goals and disables
 * highlighting.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace GartaLin.Classes
{
    public class ResourceRepairable : ResourceMapEntity
    {
        //Properties
        public bool shakeOnRepair;
        //State
        public int level;

        /// <summary>
        /// Filled by InitializeStates; each index is a level.
        /// </summary>
        protected Transform[] stateTransforms;

        public override void Awake()
        {
            base.Awake();

            deactivateOnFinished = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            InitializeStates();
            OnLevelInitialize();
        }
        /// <summary>
        /// A path loaded at the final level runs the base finish right away, without LevelUp.
        /// </summary>
        public override void OnPathLoaded()
        {
            base.OnPathLoaded();

            if (!IsHaveNextState())
            {
                base.OnTaskFinished();
                gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// With three children, levels 0 and 1 have a next state and level 2 does not; before
        /// InitializeStates runs, none exists.
        /// </summary>
        protected virtual bool IsHaveNextState()
        {
            if (stateTransforms == null) return false;

            return level < stateTransforms.Length - 1;
        }

        public override bool IsWorkAvailable()
        {
            return IsHaveNextState() && base.IsWorkAvailable();
        }
        /// <summary>
        /// Hover works only while a repair remains, or on a disabled object that has
        /// eventOnDisabled set.
        /// </summary>
        public override void OnInputEnter()
        {
            if (IsWorkAvailable() || (!isEnabled && eventOnDisabled))
            {
                base.OnInputEnter();
            }
        }

        public override void OnInputExit()
        {
            if (IsHaveNextState())
            {
                base.OnInputExit();
            }
        }

        public virtual void OnLevelInitialize()
        {
            SetState(level);
        }

        /// <summary>
        /// An index outside the children leaves every state hidden.
        /// </summary>
        public virtual void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        /// <summary>
        /// Jumps straight to a level and runs the base finish whatever the level is.
        /// </summary>
        public void SendMessageSetState(int idx)
        {
            level = idx;
            SetState(idx);
            base.OnTaskFinished();
            gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
        }
        

        /// <summary>
        /// Children are added in order, so childs[i] is the one just added; each starts hidden
        /// until SetState picks one.
        /// </summary>
        public virtual void InitializeStates()
        {
            var childs = new List<Transform>();

            for (int i = 0; i < transform.childCount; i++)
            {
                childs.Add(transform.GetChild(i));
                childs[i].gameObject.SetActive(false);
            }

            stateTransforms = childs.ToArray();
        }

        /// <summary>
        /// Clears the cached config; LevelUp and LevelDown call LoadConfig right after.
        /// </summary>
        public void ResetConfig()
        {
            _config = null;
        }

        public virtual void OnLevelIncrease()
        {
            SetState(level);
        }

        public virtual void LevelDown()
        {
            level--;
            OnLevelIncrease();
            ResetConfig();
            LoadConfig();
        }

        public virtual void LevelUp()
        {
            level++;
            OnLevelIncrease();
            ResetConfig();
            LoadConfig();
        }

        /// <summary>
        /// For example, with three states, finishing at level 1 moves to level 2 and completes the
        /// object, while finishing at level 0 only raises the level and sends ON_KEY_ADDED.
        /// </summary>
        public override void OnTaskFinished()
        {
            LevelUp();

            if (shakeOnRepair)
            {
                Camera.main.SendMessage("Shake", SendMessageOptions.DontRequireReceiver);
            }

            if (!IsHaveNextState())
            {
                base.OnTaskFinished();
                gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }


            if (fsm != null)
            {
                fsm.SendEvent("ON_KEY_ADDED");
            }
        }
        /// <summary>
        /// At the final level nothing more is required, so an empty array is returned.
        /// </summary>
        public override Resource[] GetRequire()
        {
            if (IsHaveNextState())
            {
                return base.GetRequire();
            }

            return new Resource[0];
        }
        public override void OnInputDown()
        {
            if (IsHaveNextState())
            {
                base.OnInputDown();
            }
        }

        /// <summary>
        /// Config key includes the level, for example id "bridge" at level 1 gives "bridge__1"; a
        /// non-negative overrideLevel replaces the current level.
        /// </summary>
        public override string GetConfigKey(int overrideLevel = -1)
        {
            return id + "__" + (overrideLevel >= 0 ? overrideLevel : level);
        }
    }
}
