using UnityEngine;

/// <summary>
/// A panel of tabs, one shown at a time.
/// </summary>
public class TabbedPanelController : MonoBehaviour
{
    public void Reset(int tabIndex)
    {
    }
}
