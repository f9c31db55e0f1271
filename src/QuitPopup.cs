/*
 * Leaves the current scene by loading MenuScene rather than closing the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitPopup : MonoBehaviour
{

    public void Quit()
    {
        SceneManager.LoadScene("MenuScene");
    }
	
}
