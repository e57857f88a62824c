/*
 * Drives a menu panel that shows a record text, a random memory picture from a sprite atlas and a
 * vertical list of achievement entries. LoadAchievement builds or refreshes one entry per id from
 * the player profile, and it grows the list's content height when an entry is new. The up and down
 * buttons are wired in Start. Each press starts a coroutine that eases the scroll view by one
 * entry step, sized from how many entries are loaded, and IsMoving blocks another scroll until the
 * current one ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Assets.GUI.MainMenu
{
    public class ScorePanel : MonoBehaviour
    {
        [SerializeField]
        private Text _recordText;

        [SerializeField]
        private Image familyMemories;

        [SerializeField]
        private string[] familyMemoriesSpritesNames;

        [SerializeField]
        private SpriteAtlas familyMemoriesSpritesAtlas;

        [SerializeField]
        private RectTransform achievemtnsParent;

        [SerializeField]
        private Achievement _achievementPrefab;

        [SerializeField]
        private Button buttonUp, buttonDown;

        [SerializeField]
        private ScrollRect _scrollRect;

        /// <summary>
        /// One entry per achievement id; later loads reuse it, and the count sets the scroll step.
        /// </summary>
        private Dictionary<int, Achievement> _achievements = new Dictionary<int, Achievement>();


        /// <summary>
        /// True while MoveScroll runs; the click handlers ignore presses then, so two coroutines
        /// never drive the position at once.
        /// </summary>
        private bool IsMoving { get; set; }

        private float smoothTime = 0.1f;
        /// <summary>
        /// SmoothDamp reads and updates this velocity between frames, and it carries over from one
        /// scroll to the next.
        /// </summary>
        private float currentVelocity;

        // Use this for initialization
        void Start()
        {
            IsMoving = false;
            buttonDown.onClick.RemoveAllListeners();
            buttonDown.onClick.AddListener(onButtonClickDown);
            buttonUp.onClick.RemoveAllListeners();
            buttonUp.onClick.AddListener(onButtonClickUp);
        }

        void onButtonClickUp()
        {
            if (!IsMoving)
            {
                // The step is 1/(count-1), so with 5 entries a click moves 0.25. With a single
                // entry the step is infinite, and MoveScroll clamps the target to 1.
                StartCoroutine(MoveScroll(_scrollRect.verticalNormalizedPosition + 1f/ (_achievements.Count - 1f)));
            }
        }
        
        void onButtonClickDown()
        {
            if (!IsMoving)
            {
                StartCoroutine(MoveScroll(_scrollRect.verticalNormalizedPosition - 1f/(_achievements.Count - 1f)));
            }
        }

        IEnumerator MoveScroll(float newPosition)
        {
            // Clamp to the 0..1 range of a normalized position so the loop can reach its target.
            if (newPosition < 0)
            {
                newPosition = 0;
            }
            else if (newPosition > 1)
            {
                newPosition = 1;
            }
            IsMoving = true;
            // SmoothDamp only approaches the target, so the loop stops within 0.0005 and the
            // position then snaps to it exactly.
            while (Mathf.Abs(_scrollRect.verticalNormalizedPosition - newPosition) > 0.0005f)
            {
                _scrollRect.verticalNormalizedPosition = Mathf.SmoothDamp(_scrollRect.verticalNormalizedPosition, newPosition, ref this.currentVelocity, this.smoothTime);
                yield return null;
            }
            _scrollRect.verticalNormalizedPosition = newPosition;
            IsMoving = false;
        }

        public Text RecordText
        {
            get
            {
                return _recordText;
            }
        }

        public void ChooseMemory()
        {
            if (familyMemoriesSpritesNames != null && familyMemoriesSpritesNames.Length > 0) {
                // The int overload excludes the upper bound, so the index stays inside the array.
                int index = UnityEngine.Random.Range(0, familyMemoriesSpritesNames.Length);
                familyMemories.sprite = familyMemoriesSpritesAtlas.GetSprite(familyMemoriesSpritesNames[index]);
            }
        }

        public void SetAchievementPosition(Vector3 position)
        {
            achievemtnsParent.anchoredPosition = position;
        }

        void OnDestroy()
        {
            familyMemories.sprite = null;
            familyMemoriesSpritesAtlas = null;
        }

        public void LoadAchievement(int id)
        {
            string name, header, description, icon, popupName;
            Settings.Data.PlayerProfile.GetAchievementData(id, true, out name, out header, out description, out icon, out popupName);
            
            // Entries without a header or description are skipped and are never created or
            // counted.
            if (!String.IsNullOrEmpty(header) && !String.IsNullOrEmpty(description))
            {
                int recordValue = Settings.Data.PlayerProfile.GetRecord<int>(name);
                bool achieved = !(recordValue <= 0 || recordValue == int.MaxValue);

                if (_achievements.ContainsKey(id))
                {
                    if (Settings.Data.PlayerProfile.IsAchievementUnlocked(name))
                    {
                        _achievements[id].Set(header, description, achievemtnsParent, icon);
                    } else
                    {
                        // Locked achievements keep their text but show the blocked icon.
                        _achievements[id].Set(header, description, achievemtnsParent, "achiev_blocked");
                    }
                }
                else
                {
                    if (Settings.Data.PlayerProfile.IsAchievementUnlocked(name))
                    { 
                        // Set returns the Achievement it configured, and that is the value stored.
                        _achievements.Add(id, Instantiate(_achievementPrefab).Set(header, description, achievemtnsParent, icon));
                    } else
                    {
                        _achievements.Add(id, Instantiate(_achievementPrefab).Set(header, description, achievemtnsParent, "achiev_blocked"));
                    }
                    // Grows the content height only for new entries: an entry 80 high adds 90, 10
                    // being the gap.
                    achievemtnsParent.sizeDelta += new Vector2(0, _achievements[id].RectTransform.sizeDelta.y + 10);
                }
            }
        }
    }
}
