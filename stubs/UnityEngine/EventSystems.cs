// Stand-in for Unity's event system (UnityEngine.EventSystems): the base of the UI components,
// pointer event data, the handler interfaces and EventTrigger. Pointer events are delivered by the
// player loop's tap. Also the placeholder types that let `using UnityEngine.SceneManagement` and
// `using UnityEngine.SocialPlatforms` compile.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Change events stay quiet while a prefab's data is being read into a component that is not in the scene.
        internal bool Notifying { get { return mGameObject == null || mGameObject.mLive; } }
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    // The player loop's tap runs the entries itself, so EventTrigger does not implement the handler interfaces.
    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        public List<Entry> triggers { get { return m_Delegates ?? (m_Delegates = new List<Entry>()); } set { m_Delegates = value; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { }
}
