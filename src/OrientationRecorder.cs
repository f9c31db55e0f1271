using UnityEngine;

/// <summary>
/// Logs the screen orientation for the game being played, from the start of timed play to the end.
/// </summary>
public static class OrientationRecorder
{
    private static AppManager.Games game = AppManager.Games.None;

    public static void StartRecording(AppManager.Games gameToRecord)
    {
        game = gameToRecord;
        Debug.Log("Orientation recording started for " + game + ": " + Screen.orientation);
    }

    public static void StopRecording()
    {
        Debug.Log("Orientation recording stopped for " + game + ": " + Screen.orientation);
        game = AppManager.Games.None;
    }
}
