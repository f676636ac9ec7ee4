/*
 * Static flags shared across scripts: Awake registers the singleton and resets them, and each
 * level load clears them again.
 */
using UnityEngine;

[System.Serializable]
public class WindowManager : MonoBehaviour {

    public static bool isLocked = false;
    public static bool otherIsOpen = false;
    public static WindowManager singleton;

    public void Awake()
    {
        singleton = this;
        isLocked = false;
        otherIsOpen = false;
    }

    public void OnLevelWasLoaded(int level)
    {
        ClearAll();
    }

    public static void RelockCursor()
    {
        // The cursor lock is left unchanged while otherIsOpen is set.
        if (otherIsOpen == false)
            Screen.lockCursor = true;
    }
    public static void UnlockCursor()
    {
        if (otherIsOpen == false)
            Screen.lockCursor = false;
    }

    public static void ClearAll()
    {
        isLocked = false;
        otherIsOpen = false;
    }


}
