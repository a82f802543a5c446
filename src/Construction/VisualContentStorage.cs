using UnityEngine;

namespace Construction
{
    /// <summary>
    /// Holds units of one content type and shows as many of its view objects as it holds.
    /// </summary>
    public class VisualContentStorage : MonoBehaviour
    {
        public class Content
        {
            public ContentType Type;
            public int Count;
        }

        [SerializeField] private GameObject[] contentViews;
        // A start count above 0 fills the storage when the scene starts.
        [SerializeField] private ContentType startContentType;
        [SerializeField] private int startContentCount;

        public Content CurrentContent { get; private set; }

        void Awake()
        {
            if (startContentCount > 0)
            {
                Init(startContentType, startContentCount);
            }
            else
            {
                Clear();
            }
        }

        public void Init(ContentType contentType, int count)
        {
            CurrentContent = new Content { Type = contentType, Count = count };
            UpdateViews();
        }

        public void AddContent()
        {
            CurrentContent.Count++;
            UpdateViews();
        }

        /// <summary>
        /// The storage is empty again when the last unit goes.
        /// </summary>
        public void RemoveContent()
        {
            CurrentContent.Count--;
            if (CurrentContent.Count <= 0)
            {
                CurrentContent = null;
            }
            UpdateViews();
        }

        public void Clear()
        {
            CurrentContent = null;
            UpdateViews();
        }

        private void UpdateViews()
        {
            var count = CurrentContent != null ? CurrentContent.Count : 0;
            for (int i = 0; i < contentViews.Length; i++)
            {
                contentViews[i].SetActive(i < count);
            }
        }
    }
}
