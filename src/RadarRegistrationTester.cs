/*
 * Starts registration from the QR string set in the Inspector each time the component is enabled,
 * logging the warning or error it gets back.
 */
using UnityEngine;
using static RadarRegistrationHandler;

public class RadarRegistrationTester : MonoBehaviour
{
    public string qrCode;

    void OnEnable()
    {
        Register(qrCode, DoNothing, DoNothing);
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
