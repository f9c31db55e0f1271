using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A panel of tabs, one shown at a time. Each tab is a MenuScreenAnimController, so a tab's
/// onAction runs every time it is shown; the button at an index shows the tab at that index.
/// </summary>
public class TabbedPanelController : MonoBehaviour
{
    public List<MenuScreenAnimController> tabs = new List<MenuScreenAnimController>();
    public List<Button> tabButtons = new List<Button>();

    void Awake()
    {
        for (int i = 0; i < tabButtons.Count; i++)
        {
            // A copy of the loop variable, so each button keeps its own index.
            int tabIndex = i;
            tabButtons[i].onClick.AddListener(() => Reset(tabIndex));
        }
    }

    /// <summary>
    /// The other tabs are turned off first, so the shown tab's onAction runs last. The shown tab's
    /// button is not interactable.
    /// </summary>
    public void Reset(int tabIndex)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            if (i != tabIndex)
            {
                tabs[i].Off();
            }
        }
        tabs[tabIndex].On();

        for (int i = 0; i < tabButtons.Count; i++)
        {
            tabButtons[i].interactable = i != tabIndex;
        }
    }
}
