using System;
using System.Collections.Generic;
using System.Linq;

namespace Construction
{
    /// <summary>
    /// Shows one screen at a time and passes the on-screen levers' values to their listeners.
    /// </summary>
    public class GUIController : Singleton<GUIController>
    {
        private Dictionary<string, Action<float>> eventListeners = new Dictionary<string, Action<float>>();

        /// <summary>
        /// Screens are searched among all children, inactive ones too.
        /// </summary>
        public T FindScreenWithCast<T>() where T : Screen
        {
            return GetComponentsInChildren<T>(true).FirstOrDefault();
        }

        public void showScreen(Screen screen)
        {
            foreach (var item in GetComponentsInChildren<Screen>(true))
            {
                item.gameObject.SetActive(item == screen);
            }
        }

        public void showScreen<T>() where T : Screen
        {
            showScreen(FindScreenWithCast<T>());
        }

        public void HideAllScreens()
        {
            showScreen(null);
        }

        public void AddEventListener(string tag, Action<float> listener)
        {
            eventListeners.TryGetValue(tag, out var listeners);
            eventListeners[tag] = listeners + listener;
        }

        public void RemoveEventListener(string tag, Action<float> listener)
        {
            if (eventListeners.TryGetValue(tag, out var listeners))
            {
                eventListeners[tag] = listeners - listener;
            }
        }

        /// <summary>
        /// A lever sends 0 to 1, with 0.5 at rest.
        /// </summary>
        public void SendEvent(string tag, float value)
        {
            if (eventListeners.TryGetValue(tag, out var listeners))
            {
                listeners?.Invoke(value);
            }
        }
    }
}
