// Stands in for UnityEngine.Animator: no animation, only the triggers that were set.
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string lastTrigger;
        // Replaced on change, so a clone never shares its set with the template.
        public ImmutableHashSet<string> triggers = ImmutableHashSet<string>.Empty;

        // Triggers stay latched until ResetTrigger; an inactive Animator does not keep them.
        public void SetTrigger(string name)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            lastTrigger = name;
            triggers = triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            triggers = triggers.Remove(name);
        }
    }
}
