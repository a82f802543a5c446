/*
 * Runs the story as an ordered list of child StoryStep components, indexed by the order
 * GetComponentsInChildren returns them. RaiseEvent passes an event only to the step whose index
 * equals the saved step id. When that step's dialog finishes, the profile moves to the next index,
 * or marks the story finished after the last one. One frame later StoryDialogEnd is raised, so a
 * following step that waits for that event can start at once. Events are ignored once the story is
 * finished or in debug mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Construction
{
    public class StoryController : Singleton<StoryController>
    {
        private Dictionary<int, StoryStep> steps = new Dictionary<int, StoryStep>();

        void Awake()
        {
            // Child order fixes step order. Reordering children in the hierarchy changes which
            // step a saved id refers to.
            var stepsInChildren = GetComponentsInChildren<StoryStep>();
            for (int i = 0; i < stepsInChildren.Length; i++)
            {
                steps.Add(i, stepsInChildren[i]);
            }
        }
        
        public void RaiseEvent(StoryEvent storyEvent)
        {
            if (Singleton<PlayerProfile>.Instance.IsStoryFinished || Singleton<GameManager>.Instance.IsDebug)
            {
                return;
            }

            Debug.Log("Raise story event: " + storyEvent);
            
            var currentStepIndex = Singleton<PlayerProfile>.Instance.CurrentHistoryStepId;
            // If the saved id has no step, the event is dropped.
            if (steps.TryGetValue(currentStepIndex, out var step))
            {
                step.CheckForEvent(storyEvent, () =>
                {
                    // For example, with 4 steps at step 2 this saves step 3. At step 3 the index
                    // becomes 4, which is at least 4, so the story finishes.
                    currentStepIndex++;
                    if (currentStepIndex >= steps.Count)
                    {
                        Singleton<PlayerProfile>.Instance.FinishStory();
                    }
                    else
                    {
                        Singleton<PlayerProfile>.Instance.SetHistoryStep(currentStepIndex);
                    }

                    StartCoroutine(RaiseDialogEndEvent());
                });
            }
        }

        private IEnumerator RaiseDialogEndEvent()
        {
            // Waiting one frame lets the finished dialog's callbacks and the profile update
            // complete before the chained event is handled.
            yield return null;
            Singleton<StoryController>.Instance.RaiseEvent(StoryEvent.StoryDialogEnd);
        }

        /// <summary>
        /// Editor context-menu entries that mark a contract finished and then raise an event.
        /// </summary>
        [ContextMenu("Raise first step")]
        void FirstStep()
        {
            Singleton<PlayerProfile>.Instance.FinishContract(1);
            RaiseEvent(StoryEvent.ShowStartScreen);
        }

        [ContextMenu("Raise second step")]
        void SecondStep()
        {
            Singleton<PlayerProfile>.Instance.FinishContract(2);
            RaiseEvent(StoryEvent.StoryDialogEnd);
        }
    }
}
