/*
 * Each time the component is enabled, registers by building the meta-token URL from an Inspector
 * server address and token, then logs the resulting warning or error.
 */
using UnityEngine;
using static RadarRegistrationHandler;

public class RadarRegistrationTester2 : MonoBehaviour
{
    public string serverURL;
    public string token;

    void OnEnable()
    {
        Register(serverURL, token, DoNothing, DoNothing);
    }

    void DoNothing(Warnings warning)
    {
        Debug.Log("Success, warnings:" + warning.ToString());
    }
    void DoNothing(Errors e)
    {
        Debug.Log("Error" + e.ToString());
    }
}
