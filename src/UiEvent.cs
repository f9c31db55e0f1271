using System;
using UnityEngine.EventSystems;

/// <summary> 
/// Class to check for events on a UI such as changing rect transforms.
/// </summary>
public class UiEvent : UIBehaviour
{
    /// <summary>
    /// Event that triggers when rect transform component of this class has changed position, size or scale.
    /// This event triggers even if the change is caused by a parent changing, not just the rect itself.
    /// </summary> 
    public event EventHandler<EventArgs> RectTransformDimensionsChanged;

    /// <summary>
    /// Fires for parent-driven layout changes as well, and skips the call when there are no
    /// subscribers.
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
        if (RectTransformDimensionsChanged != null)
        {
            RectTransformDimensionsChanged(this, new EventArgs());
        }
    }
}
