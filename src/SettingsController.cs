using UnityEngine;

/// <summary>
/// The settings screen: the selected user's details, report e-mail and data permission.
/// </summary>
public class SettingsController : MonoBehaviour
{
    /// <summary>
    /// While true, Back on the settings screen does nothing: a new user must finish the profile.
    /// </summary>
    public static bool isNewUser;

    /// <summary>
    /// Set before the settings screen is shown, so it opens on the tab that the report needs.
    /// </summary>
    public static bool goToReportTab;
}
