using UnityEngine;

/// <summary>
/// Small engine helpers.
/// </summary>
public static class PBUtils
{
    /// <summary>
    /// The first T on the transform itself or on one of its parents; null when there is none.
    /// </summary>
    public static T GetComponentInParents<T>(this Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T component = t.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }
}
