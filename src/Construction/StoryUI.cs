using System;
using UnityEngine;
using UnityEngine.UI;

namespace Construction
{
    /// <summary>
    /// The NPC dialog of the story; its button calls Close.
    /// </summary>
    public class StoryUI : Screen
    {
        [SerializeField] private Text messageText;
        [SerializeField] private Image npcImage;
        [SerializeField] private Sprite[] npcSprites;

        private Action onClose;

        public void Init(StoryNpc npc, string text, Action onClose)
        {
            this.onClose = onClose;
            messageText.text = text;
            // The portrait is shown only when one is set for this NPC.
            if (npcImage != null && (int)npc < npcSprites.Length)
            {
                npcImage.sprite = npcSprites[(int)npc];
            }
        }

        /// <summary>
        /// The close callback runs once, however often the button is pressed.
        /// </summary>
        public void Close()
        {
            gameObject.SetActive(false);
            var action = onClose;
            onClose = null;
            action?.Invoke();
        }
    }
}
