// Part of the plain stand-in for the Unity engine: the pieces of its packages that are called.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // takes effect on the next frame
        public static void LoadScene(string sceneName) => Engine.loadingScene = sceneName;
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Started, Performed, Canceled }

    public class InputAction
    {
        // what the host hands to an action's callback: its phase and the control's value
        public readonly record struct CallbackContext(InputActionPhase phase, object value)
        {
            public T ReadValue<T>() => (T)value;
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        event Action listeners;

        public void AddListener(Action call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new();
    }
}

namespace UnityEngine.UIElements
{
    // FishController imports this namespace but calls nothing in it
    internal class Unused { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
