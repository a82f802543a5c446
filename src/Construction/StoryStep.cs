/*
 * One story step. It reacts only to its configured event, and only if the optional IPrevCondition
 * on the same GameObject passes or none is present. It then shows the story screen with its NPC
 * and localized message. When the dialog closes, every IStoryAction component on the object runs,
 * then the controller's callback advances the story.
 */
using System;
using GM.Localization;
using UnityEngine;

namespace Construction
{
    public class StoryStep : MonoBehaviour
    {
        [SerializeField] private StoryEvent storyEvent;
        [SerializeField] private StoryNpc storyNpc;
        [SerializeField] private string npcMessage;
        [SerializeField] private string[] blockedTags;
        
        private IPrevCondition prevCondition;
        private IStoryAction[] storyActions;
     
        void Awake()
        {
            // Both lookups happen once, in Awake. Components added later are not seen.
            prevCondition = GetComponent<IPrevCondition>();
            storyActions = GetComponents<IStoryAction>();
        }
        
        public void CheckForEvent(StoryEvent raisedEvent, Action onFinishAction)
        {
            if (raisedEvent == storyEvent)
            {
                // This is equivalent to having no condition or a passing one. A failing condition
                // leaves this step current, so a later raise of the same event tries again.
                if ((prevCondition != null && prevCondition.CheckCondition()) || prevCondition == null)
                {
                    var story = Singleton<GUIController>.Instance.FindScreenWithCast<StoryUI>();
                    // npcMessage is a localization key, not the shown text.
                    var storyText = MonoSingleton<LocalizationService>.Instance.GetTextByKey(npcMessage);
                    story.Init(storyNpc, storyText, () => OnFinishDialog(onFinishAction));

                    Singleton<GUIController>.Instance.showScreen(story);
                }
            }
        }

        /// <summary>
        /// Actions run before onFinishAction, so their profile changes are in place before the
        /// story moves to the next step.
        /// </summary>
        public void OnFinishDialog(Action onFinishAction)
        {
            foreach (var storyAction in storyActions)
            {
                if (storyAction != null)
                    storyAction.Action();
            }
            
            onFinishAction?.Invoke();
        }
    }
}
