/*
 * Scales the quad to twice the world coordinates of the top-right screen corner, filling a view
 * centered on the origin.
 */
using UnityEngine;

public class FitQuadToCamera : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Vector3 convertedScreen = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight));
        transform.localScale = new Vector2(convertedScreen.x * 2, convertedScreen.y * 2);
    }


}
