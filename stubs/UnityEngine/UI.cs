// Stand-in for the Unity engine, which cannot run here (not Unity's code): the UI pieces the scripts
// use (Image, Text, Button with click listeners) and SceneManager; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public float fillAmount = 1f;

        public Transform rectTransform { get { return transform; } }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction _call) { m_listeners.Add(_call); }

        public void Invoke()
        {
            foreach (UnityAction l_call in m_listeners)
                l_call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A load takes place at the end of the frame (Engine.LoadPending).
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(int _sceneBuildIndex) { Engine.s_pendingScene = _sceneBuildIndex; }
        public static void LoadScene(string _sceneName) { Engine.s_pendingScene = Engine.s_scenes.FindIndex(_scene => _scene.Name == _sceneName); }
    }
}
