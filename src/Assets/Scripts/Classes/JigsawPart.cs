/*
 * A draggable jigsaw piece that snaps to neighbouring pieces and keeps its layout in the user
 * profile. Input down starts a drag that moves the piece and its whole group with the pointer. On
 * release it clamps to the screen, runs snap checks for itself and each active group member, tests
 * for a win and saves every piece. Each piece's group array lists the other pieces joined to it,
 * and Check rewrites that array on every member of a merged set. Position and group are stored in
 * profile storage under the scene name, _jigsaw_ and the piece name, and Start reloads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class JigsawPart : MapEntity
    {
        private bool isDragging;

        public JigsawPart[] links;

        public JigsawPart[] group = new JigsawPart[] {};

        public Vector3 defaultPosition;

        private int puzzleNumber;

        public override void Awake()
        {
            base.Awake();
            isNeedAutoalign = false;
            
            // Pieces not yet collected in the profile are deactivated. CheckGroup skips them and
            // Check will not snap to them.
            if (!UserProfileManager.GetInstance().GetCurrentProfile().IsPuzzleCollected(name))
            {
                gameObject.SetActive(false);
            }

            puzzleNumber = int.Parse(Application.loadedLevelName.Split('_')[1]);
        }

        protected override IEnumerator Start()
        {
            // Load runs first, so the saved position and group are in place before the base Start
            // logic.
            Load();

            return base.Start();
        }

        #region Callbacks

        public override void OnInputDown()
        {
            base.OnInputDown();

            if (!isDragging)
            {
                StartCoroutine(_Drag());
            }
        }

        #endregion

        private IEnumerator _Drag()
        {
            isDragging = true;

            MoveUp();

            InputService inputService = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>();

            float time = 0;

            Vector3 originalPosition = transform.position;
            // Keeping the grab offset stops the piece from jumping so its origin sits under the
            // pointer.
            Vector3 offset = inputService.GetPointerPosition() - transform.position;
            while (inputService.GetIsInputDown(null, eInputType.NORMAL))
            {
                UpdatePosition(inputService.GetPointerPosition() - offset);

                time += Time.deltaTime;

                yield return null;
            }

            // Order matters: clamping first means the snap checks and the save use the final
            // on-screen position.
            AlignToScreen();

            CheckGroup();

            SaveAll();

            isDragging = false;
        }

        private void SetDefaultPosition()
        {
            transform.position = defaultPosition;
        }

        private void SaveAll()
        {
            // Every piece saves, because a snap can move other pieces and rewrite their groups;
            // the profile is written once afterwards.
            FindObjectsOfType<JigsawPart>().ToList().ForEach(x => x.Save());
            UserProfileManager.GetInstance().Save();
        }

        private void Load()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

            if (profile.storage.ContainsKey(Application.loadedLevelName + "_jigsaw_" + name))
            {
                Hashtable table = profile.storage[Application.loadedLevelName + "_jigsaw_" + name] as Hashtable;
                // The stored values are boxed floats plus a string array of member names, matching
                // what Save writes.
                transform.position = new Vector3((float)table["x"], (float)table["y"], (float)table["z"]);

                group = (table["group"] as string[]).Select(x => GameObject.Find(x).GetComponent<JigsawPart>()).ToArray();
            }

            // A completed puzzle overrides the saved layout: the piece goes to defaultPosition and
            // is hidden and unclickable.
            if (profile.IsPuzzleCompleted(puzzleNumber))
            {
                GetComponent<Collider2D>().enabled = false;
                transform.position = defaultPosition;
                gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        private void Save()
        {
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

            Hashtable table = new Hashtable();

            table.Add("group", group.Select(x => x.name).ToArray());
            table.Add("x", transform.position.x);
            table.Add("y", transform.position.y);
            table.Add("z", transform.position.z);
            table.Add("zrot", transform.eulerAngles.z);

            profile.storage[Application.loadedLevelName + "_jigsaw_" + name] = table;
        }

        public void MoveUp()
        {
            // The piece moves to 0.1 below the lowest z and then every piece is renumbered by z
            // order. For example, pieces at -10, -9.9 and -9.8, dragging the last, give -10.1 for
            // it, and the renumbering sets -10 for it and -9.9, -9.8 for the others.
            float minZ = FindObjectsOfType<JigsawPart>().Select(x => x.transform.position.z).Min();

            UpdatePosition(new Vector3(transform.position.x, transform.position.y, minZ - 0.1f));

            var childs = FindObjectsOfType<JigsawPart>().OrderBy(x => x.transform.position.z).ToArray();

            for (int i = 0; i < childs.Length; i++)
            {
                // Renumbering from -10 in steps of 0.1 keeps depths in a fixed band no matter how
                // many drags have happened.
                childs[i].transform.position = new Vector3(childs[i].transform.position.x, childs[i].transform.position.y, -10 + i * 0.1f);
            }
        }

        public void CheckGroup()
        {
            Check();

            foreach (JigsawPart childPart in group)
            {
                if (!childPart.gameObject.activeSelf)
                    continue;

                childPart.Check();
            }

            CheckWin();
        }

        public void CheckWin()
        {
            // The puzzle counts as won when this piece's group holds nine others, ten pieces in
            // all.
            if (group.Length + 1 == 10)
            {
                StartCoroutine(WinCoroutine());
            }
        }

        public IEnumerator WinCoroutine()
        {
            SoundManager.GetInstance().PlaySound("complete_puzzle", false, -1f);

            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
            // Completion is recorded in the profile first, so Load and JigsawFullImage treat the
            // puzzle as solved next time.
            profile.SetPuzzleCompleted(puzzleNumber);

            foreach (JigsawPart part in FindObjectsOfType<JigsawPart>())
            {
                part.SetDefaultPosition();
                part.GetComponent<Collider2D>().enabled = false;
                part.GetComponent<SpriteRenderer>().enabled = false;
            }

            FindObjectOfType<JigsawFullImage>().Complete();

            SaveAll();

            yield return null;
        }

        public void Check()
        {
            // Each slot child names the neighbour that fits there; slots whose neighbour is
            // already in this group are skipped.
            JigsawPartSlot[] slots = GetComponentsInChildren<JigsawPartSlot>();

            slots = slots.Where(x => !group.Contains(x.slotObject)).ToArray();

            foreach (JigsawPartSlot slot in slots)
            {
                // A snap needs the slot within 1 unit of its neighbour in x and y, approximately
                // equal rotation z quaternion components, and an active neighbour.
                if (((Vector2)slot.transform.position - (Vector2)slot.slotObject.transform.position).magnitude < 1f)
                {
                    if (Mathf.Approximately(slot.transform.rotation.z, slot.slotObject.transform.rotation.z))
                    {
                        if (slot.slotObject.gameObject.activeSelf)
                        {
                            // Moving by the gap carries the whole group, so the slot lands exactly
                            // on the neighbour.
                            Vector3 position = slot.transform.position - slot.slotObject.transform.position;
                            UpdatePosition(transform.position - position);

                            // The merged set joins this piece, its group, the neighbour, the
                            // neighbour's group and their groups, with repeats removed. Each
                            // member's group then becomes the set minus itself. For example, A and
                            // B snapping to C, which is grouped with D, gives each of the four the
                            // other three.
                            var list = new List<JigsawPart>();
                            list.Add(this);
                            list.AddRange(group);
                            list.Add(slot.slotObject);
                            list.AddRange(slot.slotObject.group);

                            foreach (var childPart in slot.slotObject.group)
                            {
                                list.AddRange(childPart.group);
                            }

                            list = list.Distinct().ToList();

                            foreach (var part in list)
                            {
                                part.group = list.Where(x => x != part).ToArray();
                            }
                        }
                    }
                }
            }
        }

        public void UpdatePosition(Vector3 position)
        {
            // The same offset is applied to every group member, so the cluster moves rigidly.
            Vector3 offset = transform.position - position;
            transform.position = position;

            foreach (JigsawPart part in group)
                part.transform.position = part.transform.position - offset;
        }

        public void AlignToScreen()
        {
            // The screen point is clamped to the screen rectangle and converted back with its
            // screen z kept, so the piece returns at the same depth.
            Vector3 worldToScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
            if (worldToScreenPosition.x < 0) worldToScreenPosition.x = 0;
            if (worldToScreenPosition.x > Screen.width) worldToScreenPosition.x = Screen.width;
            if (worldToScreenPosition.y < 0) worldToScreenPosition.y = 0;
            if (worldToScreenPosition.y > Screen.height) worldToScreenPosition.y = Screen.height;

            Vector3 alignedPosition = Camera.main.ScreenToWorldPoint(worldToScreenPosition);
            UpdatePosition(alignedPosition);
        }
    }
}
