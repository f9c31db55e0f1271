/*
 * Scales the quad to a square twice the larger world coordinate of the top-right screen corner,
 * covering a view centered on the origin in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class FitQuadToCameraLargest : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Vector3 convertedScreen = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight));

        float largest = Mathf.Max(convertedScreen.x, convertedScreen.y);

        transform.localScale = new Vector2(largest * 2, largest * 2);
    }
}
