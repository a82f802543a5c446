/*
 * Shows a mission description as a series of localized slides with a numbered caption. InitText
 * stores the keys and the callback, resets the index, then calls SetNextSlide to show the first
 * slide; each later call advances one slide. After the last slide, all screens are hidden and the
 * callback runs.
 */
using GM.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Construction
{
    public class ScreenMissionText : Screen
    {
        [SerializeField]
        private Text missionDescText = null;
        [SerializeField]
        private Text missionCaptionText = null;

        /// <summary>
        /// -1 means no slide is shown yet; SetNextSlide increments before reading, so the first
        /// call shows index 0.
        /// </summary>
        private int currentSlide = -1;
        private Action onTextRead;
        private int missionNumber;
        private string[] missionDescription;

        public ScreenMissionText()
        {

        }

        public void SetNextSlide()
        {
            currentSlide++;

            // With three keys, calls show 0, 1 and 2, and the fourth call finishes; an empty array
            // finishes on the first call from InitText.
            if (currentSlide >= missionDescription.Length)
            {
                Singleton<GUIController>.Instance.HideAllScreens();
                if (onTextRead != null)
                {
                    onTextRead();
                }
                return;
            }
            Debug.Log("Set text of currentSlide: " + currentSlide);
            // The array holds localization keys, not display text.
            missionDescText.text = MonoSingleton<LocalizationService>.Instance.GetTextByKey(missionDescription[currentSlide]);
            missionCaptionText.text = MonoSingleton<LocalizationService>.Instance.GetTextByKey("missionNameText") + " " + missionNumber;
        }

        public void InitText(int missionNumber, string[] missionDescriptions, Action onTextRead)
        {
            this.onTextRead = onTextRead;
            this.missionNumber = missionNumber;
            this.missionDescription = missionDescriptions;

            // Resetting here lets a reused screen start from the first slide.
            currentSlide = -1;
            SetNextSlide();

            // The ad is requested only after the first slide's text is set; debug mode skips it.
            if (!Singleton<GameManager>.Instance.IsDebug)
            {
                MIBEVO_Show.Instance.ClearInterstitialCompleted();
                MIBEVO_Show.Instance.ShowNow();
            }
        }
    }
}
