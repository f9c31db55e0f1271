/*
 * Lets the player draw white lines with the pointer on a square texture shown through mat. Start
 * fills a texture whose side is the larger camera dimension with the camera background color.
 * Pointer down stores the start point, and each drag or release draws a pixel line from the last
 * point to the new one, so consecutive segments join up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//attach this to a raw image UI with a default texture and material
public class DrawLine : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler {
	public Material mat;
	public RenderTexture renderTexture;
	Texture2D tex;

	Color32[] cols;
	int  offsetY;

	Vector2 p1;
	Vector2 p2;

	void Start ()
	{
		int square_size = Mathf.Max (Camera.main.pixelWidth, Camera.main.pixelHeight);
		tex = new Texture2D (square_size, square_size);

		// Screen rows are shifted down the texture by this many rows so the screen sits in its
		// vertical middle; 1920x1080 gives a side of 1920 and an offset of 420.
		offsetY = (square_size - Camera.main.pixelHeight) / 2;

		cols = tex.GetPixels32 ();
		Color targetCol = Camera.main.backgroundColor;
		for (int i = 0; i < cols.Length; i++) {
			cols [i] = targetCol;
		}
		tex.SetPixels32 (cols);
		tex.Apply ();
		mat.mainTexture = tex;
	}


	public void OnPointerDown (PointerEventData eventData)
	{
		p1 = eventData.pointerCurrentRaycast.screenPosition;
	}
	public void OnDrag (PointerEventData eventData)
	{
		p2 = eventData.pointerCurrentRaycast.screenPosition;
		TexDrawLine (tex, p1, p2, Color.white);
		p1 = p2;
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		p2 = eventData.pointerCurrentRaycast.screenPosition;
		TexDrawLine (tex, p1, p2, Color.white);
	}

	/// <summary>
	/// Integer line stepping on the shared pixel array, followed by a full texture upload. The loop
	/// stops one step short of the end point, which the next segment plots as its start: (0,0) to
	/// (4,2) sets (0,0), (1,1), (2,1), (3,2).
	/// </summary>
	void TexDrawLine (Texture2D tex, Vector2 _p0, Vector2 _p1, Color col)
	{
		int x0 = Mathf.FloorToInt (_p0.x);
		int y0 = Mathf.FloorToInt (_p0.y);
		int x1 = Mathf.FloorToInt (_p1.x);
		int y1 = Mathf.FloorToInt (_p1.y);
		int dy = y1 - y0;
		int dx = x1 - x0;
		int stepx, stepy;

		if (dy < 0) {
			dy = -dy;
			stepy = -1;
		} else {
			stepy = 1;
		}
		if (dx < 0) {
			dx = -dx;
			stepx = -1;
		} else {
			stepx = 1;
		}
		dy <<= 1;
		dx <<= 1;
		float fraction = 0;

		cols [x0 + tex.width * y0 + tex.width * offsetY] = col;
		if (dx > dy) {

			fraction = dy - (dx >> 1);
			while (Mathf.Abs (x0 - x1) > 1) {
				if (fraction >= 0) {
					y0 += stepy;
					fraction -= dx;
				}
				x0 += stepx;
				fraction += dy;
				cols [x0 + tex.width * y0 + tex.width * offsetY] = col;
			}
		} else {
			fraction = dx - (dy >> 1);
			while (Mathf.Abs (y0 - y1) > 1) {
				if (fraction >= 0) {
					x0 += stepx;
					fraction -= dy;
				}
				y0 += stepy;
				fraction += dx;
				cols [x0 + tex.width * y0 + tex.width * offsetY] = col;
			}
		}
		tex.SetPixels32 (cols);
		tex.Apply ();
	}

}
