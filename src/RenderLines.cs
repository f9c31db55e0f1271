/*
 * Threads one LineRenderer through the nodes both pools currently hold, rebuilding its points
 * every frame from their live positions, and tweens its width and colour for the intro and outro.
 * Update does nothing until Setup has assigned the LineRenderer. For each index the path runs top
 * node, its bottom node, the next bottom node, then back to the top node, so neighbouring pairs
 * form linked triangles. Every point has z forced to 1.
 */
using DG.Tweening;
using UnityEngine;

public class RenderLines : MonoBehaviour {
    /// <summary>
    /// The tweened width; Update copies it to the renderer only while isFading is true.
    /// </summary>
    public float lineWidth = LINE_WIDTH;

	int lengthOfLineRenderer;

	private int leftIndex;
	private int rightIndex;

	private SequencePool nodesBottom;
	private SequencePool nodesTop;

	private LineRenderer lineRenderer;
    private const float LINE_WIDTH = 0.04f;
	private bool isFading;

	public void Setup (SequencePool sequencePool, SequencePool mirrorSequencePool, Camera _refCamera) {

       
        
		nodesTop = sequencePool;
		nodesBottom = mirrorSequencePool;

		lineRenderer = gameObject.GetComponent<LineRenderer> ();
		lineRenderer.startWidth = LINE_WIDTH;
        lineRenderer.endWidth = LINE_WIDTH;
        

        SetLineRendererInterval (nodesTop.FirstIndex, nodesTop.LastIndex);
	}
    
    private void SetLineRendererInterval (int iLeft, int iRight)
    {
        leftIndex = Mathf.Max(0, iLeft);
        rightIndex = Mathf.Max(leftIndex, iRight);

        lengthOfLineRenderer = Mathf.Max (0, iRight - iLeft);
        // For indices 3 to 7 the count is 4 * 4 + 2 = 18 points: UpdateLine writes 4 points for
        // each index except the last, which gets 2.
        lineRenderer.positionCount = lengthOfLineRenderer * 4 + 2; // 2 for first line, 4 for every second line
    }

	public void StartIntro () {
		this.isFading = true;

        lineWidth = 0;
        lineRenderer.startWidth = 0;
		lineRenderer.endWidth = 0;

		// After a 2-second delay the width bounces from 0 to 0.04 over 2 seconds. On completion
		// isFading turns false, which stops Update from copying the width.
		DOTween.To (() => lineWidth , lw => lineWidth = lw , LINE_WIDTH, 2).SetRelative(false).SetDelay(2).SetEase( Ease.OutBounce).OnComplete( () => {
			isFading = false;
		});

        // With From(), the colour starts at dark grey and tweens back to the material's current
        // colour over 1 second, after a 3-second delay.
        DOTween.To(() => lineRenderer.material.color, c => lineRenderer.material.color = c, new Color(0.19607843f, 0.19607843f, 0.19607843f), 1).From().SetDelay(3).SetEase(Ease.InBounce);
	}

	public void StartOutro () {
		this.isFading = true;

        // No width tween follows and isFading stays true, so Update keeps writing 0.06 while the
        // colour darkens after half a second.
        lineWidth = .06f;
        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;
        lineRenderer.material.color = new Color(0.5f, 0.5f, 0.5f);
        
        
        DOTween.To(() => lineRenderer.material.color, c => lineRenderer.material.color = c, new Color(0.19607843f, 0.19607843f, 0.19607843f), .25f).SetDelay(.5f).SetEase(Ease.InBounce);
	   

    }

	void Update()
    {
        if (lineRenderer == null) return;

		if (isFading) {
			this.lineRenderer.startWidth = lineWidth;
        	this.lineRenderer.endWidth = lineWidth;
		}

        UpdateLine();
    }

	Vector3 p1;
	Vector3 p2;
    Vector3 p3;
    int li;

    void UpdateLine()
    {
        li = 0;

        // Only indices present in both pools are drawn: the larger of the first indices up to the
        // smaller of the last indices.
        SetLineRendererInterval (Mathf.Max( nodesTop.FirstIndex, nodesBottom.FirstIndex),Mathf.Min( nodesTop.LastIndex, nodesBottom.LastIndex));

        for (int i = leftIndex; i <= rightIndex; i++)
        {
            p1 = nodesTop.GetIndex(i).transform.position;
            p1.z = 1;

            p2 = nodesBottom.GetIndex(i).transform.position;
            p2.z = 1;

            lineRenderer.SetPosition(li, p1);
            lineRenderer.SetPosition(li + 1, p2);

            if (i < rightIndex)
            {
                p3 = nodesBottom.GetIndex(i + 1).transform.position;
                p3.z = 1;

                lineRenderer.SetPosition(li + 2, p3);
                // Returning to the top node makes the next point, top node i + 1, draw the top
                // edge.
                lineRenderer.SetPosition(li + 3, p1);

                li += 4;
            }
            else {
                li += 2;
            }
        }
    }
}
