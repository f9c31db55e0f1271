using UnityEngine;

/// <summary>
/// The partner variant's intro screen (MainScreen in AndMeIntro), whose begin button starts the
/// session.
/// </summary>
public class AndMeIntroController : MonoBehaviour
{
	public void BeginTest()
	{
		AppManager.Instance.StartTest();
	}
}
