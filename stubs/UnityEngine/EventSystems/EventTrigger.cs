// Stands in for UnityEngine.EventSystems.EventTrigger: pointer enter/exit entries, each calling a
// method by name on a target, as the inspector's persistent calls do. A clone's entries point at
// the clone's components, so a cloned row calls its own methods.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public MonoBehaviour target;
            public string method;
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerEnter(PointerEventData eventData)
        {
            Call(EventTriggerType.PointerEnter);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Call(EventTriggerType.PointerExit);
        }

        void Call(EventTriggerType eventID)
        {
            foreach (Entry entry in triggers)
            {
                if (entry.eventID == eventID)
                {
                    Engine.Send(entry.target, entry.method);
                }
            }
        }
    }
}
