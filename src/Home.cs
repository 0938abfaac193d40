using QFrame;
using UnityEngine;

public class Home : MonoSingleton<Home>
{
    /// <summary>
    /// True while the player edits the home.
    /// </summary>
    public bool mMyEditNow;

    /// <summary>
    /// True once the scene now loading is on screen.
    /// </summary>
    public bool mCurrentSceneShown;

    public void ShowCurrentSceneSuccess()
    {
        mCurrentSceneShown = true;

        Debug.LogFormat("Home::ShowCurrentSceneSuccess");
    }
}
