// Stands in for the UnityEngine.Analytics namespace, which is imported but not used.
namespace UnityEngine.Analytics
{
}
