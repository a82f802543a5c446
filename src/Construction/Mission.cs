/*
 * Runs one mission. StartMission shows the mission text screen and passes StartCurrentTask as the
 * callback for when reading ends. Each task is then started from the previous task's completion,
 * and the last one calls the contract's callback. onComplete doubles as the running flag:
 * Interrupt and Complete clear it, so a late text or task callback does nothing.
 */
using System;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// Shows its description, then runs the Task components under it in order.
    /// </summary>
    public class Mission : MonoBehaviour
    {
        [SerializeField] private string[] descriptionKeys;

        private Task[] tasks;
        private int currentTaskIndex;
        private Action onComplete;

        public Task CurrentTask => tasks[currentTaskIndex];

        void Awake()
        {
            tasks = GetComponentsInChildren<Task>(true);
        }

        public void StartMission(int index, Action onComplete)
        {
            this.onComplete = onComplete;
            // A restart begins again at the first task.
            currentTaskIndex = 0;
            var textScreen = Singleton<GUIController>.Instance.FindScreenWithCast<ScreenMissionText>();
            Singleton<GUIController>.Instance.showScreen(textScreen);
            // The text screen is passed index + 1, so mission index 0 is shown as 1.
            textScreen.InitText(index + 1, descriptionKeys, StartCurrentTask);
        }

        public void ForceComplete()
        {
            CurrentTask.StopTask();
            Complete();
        }

        /// <summary>
        /// Stops the mission without completing it.
        /// </summary>
        public void Interrupt()
        {
            CurrentTask.StopTask();
            onComplete = null;
        }

        private void StartCurrentTask()
        {
            // A mission stopped while its text was read starts no task.
            if (onComplete != null)
            {
                CurrentTask.StartTask(OnTaskComplete);
            }
        }

        private void OnTaskComplete()
        {
            // With two tasks, finishing task 0 starts task 1, and finishing task 1 completes the
            // mission.
            if (currentTaskIndex + 1 < tasks.Length)
            {
                currentTaskIndex++;
                StartCurrentTask();
            }
            else
            {
                Complete();
            }
        }

        private void Complete()
        {
            // Clearing the field before the call means a second Complete does nothing.
            var action = onComplete;
            onComplete = null;
            action?.Invoke();
        }
    }
}
