// Stand-in for the engine's UI and event types (UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement):
// widgets hold their state; the host presses buttons with EngineHost.Press and scenes load at the end of a frame.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => EngineHost.sceneToLoad = sceneName;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Text : Behaviour
    {
        public string text;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            UnityAction calls;

            public void AddListener(UnityAction call) => calls += call;
            public void Invoke() => calls?.Invoke();
        }
    }
}
