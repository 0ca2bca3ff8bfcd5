using UnityEngine;



/// <summary>
/// Simple Utility functions to check user's screen
/// </summary>
public class ScreenUtility : MonoBehaviour
{
    /// <summary>
    /// The longer screen side, whatever the orientation: 1280 for a 720x1280 portrait screen.
    /// </summary>
    public static int GetLandscapeWidth()
    {
        return Screen.width > Screen.height ? Screen.width : Screen.height;
    }

    /// <summary>
    /// The shorter side: 720 for the same screen.
    /// </summary>
    public static int GetLandscapeHeight()
    {
        return Screen.width > Screen.height ? Screen.height : Screen.width;
    }
}
