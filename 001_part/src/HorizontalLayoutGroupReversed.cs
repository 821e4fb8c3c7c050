using UnityEngine;

/// <summary>
/// Lays its children out right to left: new children are appended last, so each call reverses
/// the sibling order and the first upgrade ends up last.
/// </summary>
public class HorizontalLayoutGroupReversed : MonoBehaviour
{
    public void NewChildrenAdded()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).SetAsFirstSibling();
        }
    }
}
