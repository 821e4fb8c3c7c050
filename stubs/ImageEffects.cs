// Stands in for Unity's Standard Assets image effects: components that can be enabled, no rendering.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DesaturateEffect : MonoBehaviour
    {
    }

    public class BloomAndFlares : MonoBehaviour
    {
    }
}
