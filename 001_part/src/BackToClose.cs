/*
 * Holds a quit flag and a SaveLoad reference, with no methods.
 */
using UnityEngine;

public class BackToClose : MonoBehaviour
{
    private bool doQuit;
    public SaveLoad saveLoad;
}
