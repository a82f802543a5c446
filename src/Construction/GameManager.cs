/*
 * Keeps cross-scene settings alive with DontDestroyOnLoad and starts the game flow. In Awake,
 * non-debug builds turn debug off and level locking on. In Start, it activates the player profile
 * and then, one frame later, either shows the story screen or raises the app-start story event
 * straight away. Buttons read IsLockLevels in their own Start to decide whether to lock
 * themselves.
 */
using GM.Localization;
using UnityEngine;

namespace Construction
{
    // the manager, holding all the globals that are needed across all scenes
    public class GameManager : Singleton<GameManager>
    {
        public static string GAME_SCENE_NAME = "PolyCityConstruction";
        public static string MENU_SCENE_NAME = "menu";
        private bool isLockLevels = false;
        /// <summary>
        /// These defaults hold in debug builds, which leave every level unlocked. Awake flips both
        /// values otherwise.
        /// </summary>
        private bool isDebug = true;

        void Awake()
        {
            Debug.Log("Game manager awake!");
            // Static singleton property: keeping data between different scenes
            DontDestroyOnLoad(gameObject);
            if (!Debug.isDebugBuild)
            {
                isDebug = false;
                isLockLevels = true;
            }
        }

        void Start()
        {
            // the profile is activated here because it depends on the GM to exist to be correctly activated
            Singleton<PlayerProfile>.Activate();
            // The check runs in a coroutine so it can wait one frame after the profile has been
            // activated.
            StartCoroutine(ShowStartScreenEvent());
        }

        private System.Collections.IEnumerator ShowStartScreenEvent()
        {
            yield return null;
            // Only players past history step 1 see the intro story screen first. For them, raising
            // AppStart is handed to that screen as its callback. Everyone else gets AppStart
            // raised at once.
            if (Singleton<PlayerProfile>.Instance.CurrentHistoryStepId > 1)
            {
                StoryUI storyScreen = Singleton<GUIController>.Instance.FindScreenWithCast<StoryUI>();
                storyScreen.Init(StoryNpc.First, LocalizationService.Instance.GetTextByKey("nosstory.1"), () =>
                {
                    Singleton<StoryController>.Instance.RaiseEvent(StoryEvent.AppStart);
                });
                Singleton<GUIController>.Instance.showScreen(storyScreen);
            }
            else
            {
                Singleton<StoryController>.Instance.RaiseEvent(StoryEvent.AppStart);
            }
        }

        public bool IsDebug
        {
            get { return isDebug; }
            set { isDebug = value; }
        }

        public bool IsLockLevels
        {
            get
            {
                return isLockLevels;
            }

            set
            {
                isLockLevels = value;
            }
        }
    }
}
