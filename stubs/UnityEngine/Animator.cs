// Stands in for UnityEngine.Animator: no animation, only the triggers that were set, and what the
// controller asset's states do to what the player sees: a trigger shows or hides the objects the
// scene names in `states`.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class State
        {
            public string trigger;
            public GameObject target;
            public bool active;
        }

        public string lastTrigger;
        // Replaced on change, so a clone never shares its set with the template.
        public ImmutableHashSet<string> triggers = ImmutableHashSet<string>.Empty;
        public List<State> states = new List<State>();

        // Triggers stay latched until ResetTrigger; an inactive Animator does not keep them.
        public void SetTrigger(string name)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            lastTrigger = name;
            triggers = triggers.Add(name);
            foreach (State state in states)
            {
                if (state.trigger == name)
                {
                    state.target.SetActive(state.active);
                }
            }
        }

        public void ResetTrigger(string name)
        {
            triggers = triggers.Remove(name);
        }
    }
}
