using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The user select screen: one entry per user folder under persistentDataPath (named by the user's
/// number), each with a select and a delete button, and a button that adds a user. The chosen
/// user is kept in PlayerPrefs "SelectedUser", which the MasterStorage constructor reads.
/// </summary>
public class UserSelectController : MonoBehaviour
{
    public Transform userList;
    public GameObject userEntryPrefab;

    public GameObject deleteUserPopup;
    public Text deleteUserPopupText;
    public Text deleteUserPopupConfirmText;
    public Text deleteUserPopupCancelText;

    private int userToDelete;
    private List<GameObject> entries = new List<GameObject>();

    void Awake()
    {
        GetComponent<MenuScreenAnimController>().onAction = Setup;
    }

    public void AddUserOnClick()
    {
        // One above the highest number in use, so a new user always starts with an empty folder.
        List<int> userIDs = GetUserIDs();
        SelectUser(userIDs.Count == 0 ? 1 : userIDs[userIDs.Count - 1] + 1);
    }

    public void ConfirmDeleteUserOnClick()
    {
        Directory.Delete(UserFolder(userToDelete), true);
        if (PlayerPrefs.GetInt("SelectedUser", -1) == userToDelete)
        {
            PlayerPrefs.DeleteKey("SelectedUser");
            // No way back to the deleted user's main menu: this screen stays until a user is selected or added.
            MenuManager.prevScreen = null;
        }
        Setup();
    }

    public void CancelDeleteUserOnClick()
    {
        deleteUserPopup.SetActive(false);
    }

    private void SelectUser(int userID)
    {
        PlayerPrefs.SetInt("SelectedUser", userID);
        MasterStorage.NewInstance();

        // A user without a patient code has not been set up yet and goes to the settings first,
        // where Back stays disabled until the details are saved.
        SettingsController.isNewUser = string.IsNullOrEmpty(MasterStorage.Instance.userData.patientCode);
        MenuManager.ShowScreen(SettingsController.isNewUser ? "SettingsScreen" : "MainMenuScreen");
    }

    private void DeleteUserOnClick(int userID)
    {
        userToDelete = userID;
        deleteUserPopup.SetActive(true);
    }

    private void Setup()
    {
        deleteUserPopup.SetActive(false);
        deleteUserPopupText.text = AppManager.GetString(Strings.S.DeleteUserPopup);
        deleteUserPopupConfirmText.text = AppManager.GetString(Strings.S.DeleteUserButton);
        deleteUserPopupCancelText.text = AppManager.GetString(Strings.S.Back_Navigation);

        // The list is rebuilt each time, so added and deleted users show at once.
        foreach (GameObject entry in entries)
        {
            Destroy(entry);
        }
        entries.Clear();

        foreach (int userID in GetUserIDs())
        {
            int id = userID;
            UserStorage userData = new UserStorage();
            userData.Load(UserFolder(id) + "/userdata.thinc");

            GameObject entry = Instantiate(userEntryPrefab, userList);
            entry.name = "User" + id;
            entries.Add(entry);

            Button selectBtn = entry.transform.Find("SelectBtn").GetComponent<Button>();
            selectBtn.GetComponentInChildren<Text>().text = string.IsNullOrEmpty(userData.patientCode)
                ? AppManager.GetString(Strings.S.User) + " " + id
                : userData.patientCode;
            selectBtn.onClick.AddListener(() => SelectUser(id));

            Button deleteBtn = entry.transform.Find("DeleteBtn").GetComponent<Button>();
            deleteBtn.GetComponentInChildren<Text>().text = AppManager.GetString(Strings.S.DeleteUserButton);
            deleteBtn.onClick.AddListener(() => DeleteUserOnClick(id));
        }
    }

    private static string UserFolder(int userID)
    {
        return Application.persistentDataPath + "/" + userID.ToString();
    }

    /// <summary>
    /// The user folders are the ones named by a number; they are listed in number order.
    /// </summary>
    private static List<int> GetUserIDs()
    {
        List<int> userIDs = new List<int>();
        foreach (string folder in Directory.GetDirectories(Application.persistentDataPath))
        {
            int userID;
            if (int.TryParse(Path.GetFileName(folder), out userID))
            {
                userIDs.Add(userID);
            }
        }
        userIDs.Sort();
        return userIDs;
    }
}
