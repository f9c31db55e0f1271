/*
 * Shows frame timing on the attached UI Text as average and maximum in milliseconds, in the form
 * "avg/max".
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PerformanceTracker : MonoBehaviour 
{
    private Text fpsCounter;


    void Awake()
    {
        fpsCounter = GetComponent<Text>();        
    }

    public void LogUpdate(PerformanceData fpsdata)
    {
        // Example: an average of 0.0167 and a maximum of 0.05 display as "16.70/50.00".
        fpsCounter.text = (fpsdata.avgFrameUpdate * 1000.0f).ToString("0.00") + "/" + (fpsdata.maxFrameUpdate * 1000.0f).ToString("0.00");
    }
}
