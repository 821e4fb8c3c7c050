// Stands in for UnityEngine.Animator: no animation, only the triggers that were set, and what the
// controller asset's states do to what the player sees: a trigger shows or hides the objects the
// scene names in `states`, and a state with a length puts its target back when that time is up.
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
            // Seconds the state's clip plays before its target goes back; 0 holds until the next trigger.
            public float length;
        }

        public string lastTrigger;
        // Replaced on change, so a clone never shares its set with the template.
        public ImmutableHashSet<string> triggers = ImmutableHashSet<string>.Empty;
        public List<State> states = new List<State>();
        State playing;
        float playingEnd;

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
                    playing = state;
                    playingEnd = Time.time + state.length;
                    if (state.length > 0 && !Engine.playing.Contains(this))
                    {
                        Engine.playing.Add(this);
                    }
                }
            }
        }

        // Run by the engine each frame while active; true once no state with a length plays.
        internal bool Advance()
        {
            if (playing.length > 0 && Time.time < playingEnd)
            {
                return false;
            }
            if (playing.length > 0)
            {
                playing.target.SetActive(!playing.active);
            }
            return true;
        }

        public void ResetTrigger(string name)
        {
            triggers = triggers.Remove(name);
        }
    }
}
