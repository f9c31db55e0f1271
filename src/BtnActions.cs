/*
 * Button handlers for the UI. Each one forwards to AppManager or MenuManager, using a game or
 * screen name string taken from the button's setup.
 */
using UnityEngine;

public class BtnActions : MonoBehaviour {

    public void StartTestOnClick()
    {
        AppManager.Instance.StartTest();
    }

    public void FreeplayGameOnClick (string game)
    {
        AppManager.Instance.FreeplayGameSelected(game);
    }

    public void ShowScreen (string screen)
    {
        MenuManager.ShowScreen(screen);
    }

    public void UserButtonOnClick ()
    {
        MenuManager.ShowScreen("HistoryScreen");
    }
}
