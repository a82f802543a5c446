/*
 * Loads key and text pairs once in Awake from a JSON resource, parsed by JsonUtility into
 * LocalizationData, and then looks texts up by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GM.Localization
{
    [Serializable]
    public class LocalizationEntry
    {
        public string key;
        public string text;
    }

    [Serializable]
    public class LocalizationData
    {
        public LocalizationEntry[] texts;
    }

    /// <summary>
    /// Texts by key from Resources/Localization.json.
    /// </summary>
    public class LocalizationService : MonoSingleton<LocalizationService>
    {
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        void Awake()
        {
            var file = Resources.Load<TextAsset>("Localization");
            foreach (var entry in JsonUtility.FromJson<LocalizationData>(file.text).texts)
            {
                // Assigning through the indexer means a repeated key keeps its last text instead
                // of throwing.
                texts[entry.key] = entry.text;
            }
        }

        /// <summary>
        /// A key with no text gives the key itself.
        /// </summary>
        public string GetTextByKey(string key)
        {
            return texts.TryGetValue(key, out var text) ? text : key;
        }
    }
}
