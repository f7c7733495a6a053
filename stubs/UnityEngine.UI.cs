// Stand-in for Unity's UI, events, scene management and sprite-shape renderer (not the real engine).
// Called members only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<Action> _listeners = new List<Action>();
        public void AddListener(Action call) => _listeners.Add(call);
        public void Invoke() => _listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T> : UnityEventBase
    {
        private readonly List<Action<T>> _listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => _listeners.Add(call);
        public void Invoke(T value) => _listeners.ToList().ForEach(call => call(value));
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        private bool _isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>A change fires onValueChanged.</summary>
        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public Transform content;
        /// <summary>
        /// A plain field in this stub, so setting it scrolls nothing, unlike Unity's ScrollRect,
        /// where setting normalizedPosition moves the content.
        /// </summary>
        public Vector2 normalizedPosition;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public enum LoadSceneMode { Single }

    /// <summary>A load happens at the start of the next frame.</summary>
    public static class SceneManager
    {
        /// <summary>
        /// A public field here, so assigning with = replaces every handler, where Unity declares
        /// sceneLoaded as an event.
        /// </summary>
        public static Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => Engine.activeScene;
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static void LoadScene(string sceneName) => Engine.pendingScene = Engine.SceneIndex(sceneName);
    }
}

namespace UnityEngine.Experimental.U2D
{
    public class SpriteShapeRenderer : Renderer { }
}
