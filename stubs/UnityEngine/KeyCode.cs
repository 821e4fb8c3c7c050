// Stands in for UnityEngine.KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        A = 97
    }
}
