using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings screen: the selected user's details, report e-mail and data permission, on three
/// tabs (user details, report, data), saved to the user's folder; and clearing all of the user's
/// data.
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

    private const int ReportTab = 1;

    public Text titleText;
    public List<GameObject> tabs = new List<GameObject>();
    public Text userDetailsTabText;
    public Text reportTabText;
    public Text dataTabText;

    // USER DETAILS
    public InputField ageInputField;
    public Toggle femaleToggle;
    public Toggle maleToggle;
    public Toggle leftHandedToggle;
    public Toggle rightHandedToggle;
    public InputField educationInputField;
    public InputField locationInputField;
    public InputField notesInputField;
    public Text ageText;
    public Text femaleText;
    public Text maleText;
    public Text leftHandedText;
    public Text rightHandedText;
    public Text educationText;
    public Text locationText;
    public Text notesText;

    // REPORT
    public InputField patientCodeInputField;
    public InputField reportEmailInputField;
    public Text patientCodeText;
    public Text reportEmailText;

    // DATA
    public Toggle dataPermissionToggle;
    public Text dataPermissionText;
    public Text dataBlurb;
    public Text clearAllDataBtnText;

    public Text saveBtnText;
    public Text savedText;

    // POPUP
    public GameObject clearAllDataPopup;
    public Text clearAllDataPopupText;
    public Text clearAllDataPopupConfirmText;
    public Text clearAllDataPopupCancelText;

    void Awake()
    {
        GetComponent<MenuScreenAnimController>().onAction = Setup;

        // Each pair is a choice of one: turning one on turns the other off.
        femaleToggle.onValueChanged.AddListener(isOn => maleToggle.isOn = !isOn);
        maleToggle.onValueChanged.AddListener(isOn => femaleToggle.isOn = !isOn);
        leftHandedToggle.onValueChanged.AddListener(isOn => rightHandedToggle.isOn = !isOn);
        rightHandedToggle.onValueChanged.AddListener(isOn => leftHandedToggle.isOn = !isOn);
    }

    public void ShowTab(int tabIndex)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            tabs[i].SetActive(i == tabIndex);
        }
    }

    public void SaveOnClick()
    {
        UserStorage userData = MasterStorage.Instance.userData;
        userData.patientCode = patientCodeInputField.text;
        userData.physicianEmail = reportEmailInputField.text;
        // An age that is not a whole number is saved as 0, which shows as an empty field.
        int.TryParse(ageInputField.text, out userData.age);
        userData.male = maleToggle.isOn;
        userData.leftHanded = leftHandedToggle.isOn;
        userData.educationLevel = educationInputField.text;
        userData.location = locationInputField.text;
        userData.notes = notesInputField.text;
        userData.dataCollection = dataPermissionToggle.isOn;
        MasterStorage.Instance.SaveUserData();

        if (isNewUser)
        {
            // A new user's first save goes on to the main menu, to play.
            isNewUser = false;
            MenuManager.ShowScreen("MainMenuScreen");
        }
        else
        {
            savedText.text = AppManager.GetString(Strings.S.Saved);
        }
    }

    public void ClearAllDataOnClick()
    {
        clearAllDataPopup.SetActive(true);
    }

    public void ConfirmClearAllDataOnClick()
    {
        MasterStorage.Instance.ClearAllDataOnDisk();
        // The details went with the data, so the user starts again as a new user.
        isNewUser = true;
        Setup();
    }

    public void CancelClearAllDataOnClick()
    {
        clearAllDataPopup.SetActive(false);
    }

    private void Setup()
    {
        titleText.text = AppManager.GetString(Strings.S.Preferences);
        userDetailsTabText.text = AppManager.GetString(Strings.S.UserDetails_Tab);
        reportTabText.text = AppManager.GetString(Strings.S.Report);
        dataTabText.text = AppManager.GetString(Strings.S.Data_Tab);

        ageText.text = AppManager.GetString(Strings.S.Age);
        femaleText.text = AppManager.GetString(Strings.S.Female);
        maleText.text = AppManager.GetString(Strings.S.Male);
        leftHandedText.text = AppManager.GetString(Strings.S.LeftHanded);
        rightHandedText.text = AppManager.GetString(Strings.S.RightHanded);
        educationText.text = AppManager.GetString(Strings.S.Education);
        locationText.text = AppManager.GetString(Strings.S.Location);
        notesText.text = AppManager.GetString(Strings.S.Notes);
        patientCodeText.text = AppManager.GetString(Strings.S.PatientCode);
        reportEmailText.text = AppManager.GetString(Strings.S.ReportEmail);
        dataPermissionText.text = AppManager.GetString(Strings.S.DataPermission);
        dataBlurb.text = AppManager.GetString(Strings.S.DataBlurb);
        clearAllDataBtnText.text = AppManager.GetString(Strings.S.ClearAllDataButton);
        saveBtnText.text = AppManager.GetString(isNewUser ? Strings.S.SaveAndPlay : Strings.S.Save);
        savedText.text = string.Empty;

        clearAllDataPopup.SetActive(false);
        clearAllDataPopupText.text = AppManager.GetString(Strings.S.ClearAllDataPopup);
        clearAllDataPopupConfirmText.text = AppManager.GetString(Strings.S.ClearAllDataButton);
        clearAllDataPopupCancelText.text = AppManager.GetString(Strings.S.Back_Navigation);

        UserStorage userData = MasterStorage.Instance.userData;
        patientCodeInputField.text = userData.patientCode;
        reportEmailInputField.text = userData.physicianEmail;
        ageInputField.text = userData.age > 0 ? userData.age.ToString() : string.Empty;
        maleToggle.isOn = userData.male;
        femaleToggle.isOn = !userData.male;
        leftHandedToggle.isOn = userData.leftHanded;
        rightHandedToggle.isOn = !userData.leftHanded;
        educationInputField.text = userData.educationLevel;
        locationInputField.text = userData.location;
        notesInputField.text = userData.notes;
        dataPermissionToggle.isOn = userData.dataCollection;

        // Opened from a report that lacks the patient code or e-mail: straight to those, once.
        ShowTab(goToReportTab ? ReportTab : 0);
        goToReportTab = false;
    }
}
