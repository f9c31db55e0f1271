/*
 * Spins the object each frame by magnitude, in degrees per second on each axis.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour
{
    public Vector3 magnitude;
    void Update()
    {
        transform.Rotate(magnitude * Time.deltaTime);
    }
}
