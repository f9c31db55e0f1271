using UnityEngine;

/// <summary>
/// The history screen's tab that shows one stored session.
/// </summary>
public class SingleSessionTab : MonoBehaviour
{
    public void Setup()
    {
    }
}
