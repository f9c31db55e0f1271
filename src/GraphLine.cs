/*
 * Draws one series as up to seven circles joined by segments, and each input sets a circle's
 * height as a fraction of the graph. SetInputs hands over the values and can snap the circles to
 * them. Each frame Update steps every circle toward its target, then lays the segments between the
 * circles' current positions, so the segments follow the circles as they slide. A missing or
 * negative input hides its circle and both segments that touch it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphLine : MonoBehaviour
{
    /// <summary>
    /// Input 0 puts a circle at y -37.5 and input 1 puts it at 37.5, so 0.5 lands at 0. Nothing
    /// clamps, so values outside 0 to 1 go past that span.
    /// </summary>
    private static readonly float GraphHeight = 75f;
    private static readonly float GraphOffset = -37.5f;

    public List<RectTransform> segments = new List<RectTransform>();
    public List<RectTransform> circles = new List<RectTransform>();
    private List<float> inputs = new List<float>();

    private float animSpeed = 100f;

    /// <summary>
    /// Keeps the caller's list by reference, so later changes to that list move the circles.
    /// Clearing first empties the previous list object, unless the caller passes it again.
    /// </summary>
    public void SetInputs(List<float> inputs, bool animate)
    {
        if (this.inputs != inputs)
            this.inputs.Clear();
        this.inputs = inputs;
        // Without a snap, Update slides each circle from wherever it currently sits.
        if (!animate)
            SnapCirclesToPosition();
    }

    void Update ()
    {
        AnimateCirclesToPosition();
        SetSegments();
    }

    private void SnapCirclesToPosition()
    {
        // The loop always runs seven times, so circles needs at least seven entries whatever the
        // input count.
        for (int i = 0; i < 7; i++)
        {
            if (i > inputs.Count - 1 || inputs[i] < 0f)
            {
                circles[i].gameObject.SetActive(false);
                continue;
            }
            circles[i].gameObject.SetActive(true);
            circles[i].localPosition = new Vector3(circles[i].localPosition.x, GraphOffset + (inputs[i] * GraphHeight), circles[i].localPosition.z);
        }
    }
    private void AnimateCirclesToPosition()
    {
        for (int i = 0; i < 7; i++)
        {
            if (i > inputs.Count - 1 || inputs[i] < 0f)
            {
                circles[i].gameObject.SetActive(false);
                continue;
            }
            circles[i].gameObject.SetActive(true);
            // MoveTowards caps each frame's step at animSpeed times the frame time and stops on
            // the target without overshoot. After a snap there is nothing left to move.
            circles[i].localPosition = Vector3.MoveTowards(circles[i].localPosition, new Vector3(circles[i].localPosition.x, GraphOffset + (inputs[i] * GraphHeight), circles[i].localPosition.z), animSpeed * Time.deltaTime);
        }
    }

    private void SetSegments()
    {
        // Segment k joins circle k to circle k+1 and shows only when both inputs exist and are
        // non-negative. With three inputs, segments 0 and 1 show and segments 2 to 5 hide.
        if (inputs.Count > 1 && inputs[0] >= 0 && inputs[1] >= 0)
        {
            segments[0].gameObject.SetActive(true);
            ShowLine(segments[0], circles[0].localPosition, circles[1].localPosition);
        }
        else
        {
            segments[0].gameObject.SetActive(false);
        }

        if (inputs.Count > 2 && inputs[1] >= 0 && inputs[2] >= 0)
        {
            segments[1].gameObject.SetActive(true);
            ShowLine(segments[1], circles[1].localPosition, circles[2].localPosition);
        }
        else
        {
            segments[1].gameObject.SetActive(false);
        }

        if (inputs.Count > 3 && inputs[2] >= 0 && inputs[3] >= 0)
        {
            segments[2].gameObject.SetActive(true);
            ShowLine(segments[2], circles[2].localPosition, circles[3].localPosition);
        }
        else
        {
            segments[2].gameObject.SetActive(false);
        }

        if (inputs.Count > 4 && inputs[3] >= 0 && inputs[4] >= 0)
        {
            segments[3].gameObject.SetActive(true);
            ShowLine(segments[3], circles[3].localPosition, circles[4].localPosition);
        }
        else
        {
            segments[3].gameObject.SetActive(false);
        }

        if (inputs.Count > 5 && inputs[4] >= 0 && inputs[5] >= 0)
        {
            segments[4].gameObject.SetActive(true);
            ShowLine(segments[4], circles[4].localPosition, circles[5].localPosition);
        }
        else
        {
            segments[4].gameObject.SetActive(false);
        }

        if (inputs.Count > 6 && inputs[5] >= 0 && inputs[6] >= 0)
        {
            segments[5].gameObject.SetActive(true);
            ShowLine(segments[5], circles[5].localPosition, circles[6].localPosition);
        }
        else
        {
            segments[5].gameObject.SetActive(false);
        }
    }
    
    public void SetVisible(bool visible)
    {
        // Hides by alpha only, so the object stays active and Update keeps moving it.
        GetComponent<CanvasGroup>().alpha = visible ? 1 : 0;
    }

    public static void ShowLine(RectTransform line, Vector3 start, Vector3 end)
    {
        line.localPosition = Vector3.Lerp(start, end, 0.5f);
        line.sizeDelta = new Vector2(2f, Vector3.Distance(start, end));
        // The pitch of a look rotation along start minus end gives the slope angle. Subtracting 90
        // turns the rect's height axis onto that slope, so a level pair gives -90 and a horizontal
        // segment. This sets world rotation, not local rotation.
        line.rotation = Quaternion.Euler(0, 0, Quaternion.LookRotation(start - end).eulerAngles.x - 90);
    }
}
