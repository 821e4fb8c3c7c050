// Stands in for UnityEngine.KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        A = 97
    }
}
