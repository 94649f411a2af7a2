// Stand-in of the Unity engine API: UnityEngine.UI (Image, Text, Button), the EventSystem and the
// local user of UnityEngine.SocialPlatforms. Nothing is drawn: the host prints what is on screen.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Filled }

        public Type type;
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (Action listener in listeners.ToArray())
                listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only the property is set in this stub, unlike Unity, which also sends deselect and
        /// select events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}
