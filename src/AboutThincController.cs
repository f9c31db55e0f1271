/*
 * Three click handlers that each open a fixed web address through Application.OpenURL; they keep
 * no state and can be called in any order.
 */
using UnityEngine;

public class AboutThincController : MonoBehaviour
{
    public void WeltatiaOnClick()
    {
        Application.OpenURL("www.sponsor.example");
    }

    public void ThincOnClick()
    {
        Application.OpenURL("www.program-info.example");
    }

    public void LandeZo ()
    {
        Application.OpenURL("www.developer-studio.example");
    }
}
