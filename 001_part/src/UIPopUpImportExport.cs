using UnityEngine;

/// <summary>
/// Referenced by the import and export buttons; nothing calls into it.
/// </summary>
public class UIPopUpImportExport : MonoBehaviour {
}
