using UnityEngine;

namespace Construction
{
    /// <summary>
    /// A scoop or platform that picks up content when its subclass says so and gives it all to the zone it is in.
    /// </summary>
    public abstract class ScoopControl : MonoBehaviour
    {
        [SerializeField] private ContentType contentType;

        private UnloadingContentZone nearZoneForUnloading;
        private VisualContentStorage contentStorage;

        protected abstract bool CheckForReceiveContent();

        protected abstract bool CheckForGiveContent();

        protected virtual void OnEmpty()
        {
        }

        void Awake()
        {
            contentStorage = GetComponent<VisualContentStorage>();
        }

        void Update()
        {
            if (CheckForReceiveContent())
            {
                if (contentStorage.CurrentContent == null)
                {
                    contentStorage.Init(contentType, 0);
                }
                contentStorage.AddContent();
            }
            // The give check comes last, since a subclass may change its state when it says yes.
            if (contentStorage.CurrentContent != null && nearZoneForUnloading != null && CheckForGiveContent())
            {
                for (int i = 0; i < contentStorage.CurrentContent.Count; i++)
                {
                    nearZoneForUnloading.ReceiveContent(contentStorage.CurrentContent.Type);
                }
                contentStorage.Clear();
                OnEmpty();
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            UnloadingContentZone zone = collider.gameObject.GetComponent<UnloadingContentZone>();
            if (zone != null)
            {
                nearZoneForUnloading = zone;
            }
        }

        void OnTriggerExit(Collider collider)
        {
            UnloadingContentZone zone = collider.gameObject.GetComponent<UnloadingContentZone>();
            if (zone != null && nearZoneForUnloading == zone)
            {
                nearZoneForUnloading = null;
            }
        }
    }
}
