using System;
using UnityEngine;

namespace Construction
{
    /// <summary>
    /// One step of a mission; it completes once, and only while it runs.
    /// </summary>
    public abstract class Task : MonoBehaviour
    {
        public Transform TargetPoint;

        private Action onComplete;

        protected bool IsRunning => onComplete != null;

        public virtual void StartTask(Action onComplete)
        {
            this.onComplete = onComplete;
        }

        public void StopTask()
        {
            onComplete = null;
        }

        protected void Complete()
        {
            var action = onComplete;
            onComplete = null;
            action?.Invoke();
        }
    }

    /// <summary>
    /// Raise the rail train's bases to the top; TrainControl calls Victory there.
    /// </summary>
    public class TaskWTW : Task
    {
        public static TaskWTW instance;

        void Awake()
        {
            instance = this;
        }

        public override void StartTask(Action onComplete)
        {
            instance = this;
            base.StartTask(onComplete);
        }

        public void Victory()
        {
            if (IsRunning)
            {
                Complete();
            }
        }
    }

    /// <summary>
    /// Weld every one of its zones.
    /// </summary>
    public class TaskWelding : Task, IWeldingZone
    {
        [SerializeField] private WeldingZone[] weldingZones;

        private int weldedCount;

        public override void StartTask(Action onComplete)
        {
            base.StartTask(onComplete);
            weldedCount = 0;
            foreach (var zone in weldingZones)
            {
                zone.SetWeldingAction(this);
            }
        }

        public void OnWeldingZone()
        {
            weldedCount++;
            if (weldedCount >= weldingZones.Length)
            {
                Complete();
            }
        }
    }

    /// <summary>
    /// Bring a moving object into the finish zone.
    /// </summary>
    public class TaskFinishZone : Task
    {
        [SerializeField] private FinishZone finishZone;

        public override void StartTask(Action onComplete)
        {
            base.StartTask(onComplete);
            finishZone.SetReachAction(Complete);
        }
    }
}
