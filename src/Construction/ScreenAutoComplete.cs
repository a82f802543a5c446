/*
 * Plays a fail sound when enabled and lets the player either replay the mission or skip it by
 * force-completing it, with an interstitial ad shown first outside debug mode. The ad's completion
 * event routes back into GoToNextMission.
 */
using UnityEngine;

namespace Construction
{

    public class ScreenAutoComplete : Screen
    {
        [SerializeField]
        AudioSource failSound;

        public ScreenAutoComplete()
        {
        }

        public void OnEnable()
        {
            if (failSound != null)
            {
                failSound.Play();
            }
        }

        public void ShowAdsClick()
        {
            if (!Singleton<GameManager>.Instance.IsDebug)
            {
                // Subscribe before ShowNow so the completion event reaches GoToNextMission.
                MIBEVO_Show.InterstitialCompleted += GoToNextMission;
                MIBEVO_Show.Instance.ShowNow();
            }
            else
            {
                GoToNextMission();
            }
        }

        public void TryAgain()
        {
            Singleton<MissionController>.Instance.ReplayMission();
        }

        public void GoToNextMission()
        {
            // Unsubscribing stops a later interstitial from completing another mission; on the
            // debug path nothing was added, and removing it does nothing.
            MIBEVO_Show.InterstitialCompleted -= GoToNextMission;
            Singleton<PlayerProfile>.Instance.ClearFailCounter(true);
            Singleton<MissionController>.Instance.ForceCompleteMission();
        }
    }
}
