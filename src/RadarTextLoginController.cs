/*
 * Reads a server and a token typed by the user and passes them to RadarRegistrationHandler with
 * success and failure callbacks. On success it opens the begin-test screen; on failure it shows a
 * message that depends on the error. Setup is bound to onAction and refills the localized labels
 * and clears the status each time the screen is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadarTextLoginController : MonoBehaviour
{
    public InputField serverInputField;
    public InputField tokenInputField;
    public Text loginStatusText;
    public Text serverInputPlaceholderText;
    public Text tokenInputPlaceholderText;
    public Text serverText;
    public Text tokenText;
    public Text startLoginBtnText;
    public Text backToQRBtnText;
    public Text tAndCsBtnText;
    public Text loginBlurb;
    public GameObject waitingIndicator;

    void Awake()
    {
        // Uses = rather than +=, so this replaces any handler already assigned to onAction.
        GetComponent<MenuScreenAnimController>().onAction = Setup;
    }

    public void Login()
    {
        // Both fields must be non-empty; otherwise Login returns without showing any message or
        // indicator.
        if (!string.IsNullOrEmpty(serverInputField.text)
            && !string.IsNullOrEmpty(tokenInputField.text))
        {
            waitingIndicator.SetActive(true);
            loginStatusText.text = AppManager.GetString(Strings.S.RADARRegistering);

            RadarRegistrationHandler.Register(
                serverInputField.text,
                tokenInputField.text,
                LoginSuccess,
                LoginFailed);
        }
    }

    private void LoginSuccess(RadarRegistrationHandler.Warnings warning)
    {
        // A CODE409 warning still counts as a successful login but sets a static flag that
        // RadarBeginTestController can read.
        PlayerPrefs.SetInt("RadarLoggedIn", 1);
        if (warning == RadarRegistrationHandler.Warnings.CODE409)
        {
            RadarBeginTestController.notifyReRegistered = true;
        }
        MenuManager.ShowScreen("RadarBeginTestScreen");
    }

    private void LoginFailed(RadarRegistrationHandler.Errors error)
    {
        // REFRESH_TOKEN and CODE410 each get their own message, and every other error falls back
        // to the connection message.
        waitingIndicator.SetActive(false);
        if (error == RadarRegistrationHandler.Errors.REFRESH_TOKEN)
        {
            loginStatusText.text = AppManager.GetString(Strings.S.RADARInvalidToken);
        }
        else if (error == RadarRegistrationHandler.Errors.CODE410)
        {
            loginStatusText.text = AppManager.GetString(Strings.S.RADARCode410);
        }
        else
        {
            loginStatusText.text = AppManager.GetString(Strings.S.RADARCheckConnection);
        }
    }

    private void Setup()
    {
        waitingIndicator.SetActive(false);
        loginStatusText.text = string.Empty;

        serverText.text = AppManager.GetString(Strings.S.RADARServer);
        serverInputPlaceholderText.text = AppManager.GetString(Strings.S.RADARServer);
        tokenText.text = AppManager.GetString(Strings.S.RADARToken);
        tokenInputPlaceholderText.text = AppManager.GetString(Strings.S.RADARToken);
        startLoginBtnText.text = AppManager.GetString(Strings.S.RADARStartLogin);
        backToQRBtnText.text = AppManager.GetString(Strings.S.Back_Navigation);
        tAndCsBtnText.text = AppManager.GetString(Strings.S.TandCs);
        loginBlurb.text = AppManager.GetString(Strings.S.RADARTextLoginBlurb);
    }
}
