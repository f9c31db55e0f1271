/*
 * Draws strokes by placing pooled brush sprites on the DrawingHidden layer, which a copy of the
 * main camera renders into camRenderTexture. StartDrawing places one sprite, and UpdateDrawing
 * places one per pixel step between screen points. At the end of a frame in which more than 150
 * sprites have been placed since the last bake, or on SaveUndo, that camera image is copied into
 * bgRenderTexture, which mat displays, and the sprites return to the pool. Undo copies the saved
 * image back and Clear fills in the background color; both release all active sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DrawLine2 : MonoBehaviour {
	public Material mat;
	RenderTexture camRenderTexture;
	RenderTexture bgRenderTexture;

	public GameObject brushSprite;
	GameObject brushSpriteHolder;

	Texture2D clearTex;
	Color32[] cols;
	Camera dupCam;

	/// <summary>
	/// Inactive brush sprites ready for reuse; filled with 200 in InitSpritePool and refilled
	/// whenever active sprites are released.
	/// </summary>
	Stack<GameObject> poolSprites = new Stack<GameObject> (200);

	Texture2D undoTex;
	RenderTexture undoRenderTexture;

	bool isEnabled = false;
	Vector2 p1;
	Vector2 p2;

	/// <summary>
	/// Sprites placed since the last bake; CheckDumpSpritesToTexture bakes once this passes 150.
	/// </summary>
	int spriteCounter = 0;

	/// <summary>
	/// Time.time of the last bake, so DumpSpritesToTexture runs at most once per frame.
	/// </summary>
	float lastReadPixels;

	public void StartDrawing (Vector3 worldPos)
	{
		p1 = Camera.main.WorldToScreenPoint (worldPos);

		InstantiateBrushWP (worldPos);
	}

	/// <summary>
	/// Takes a Vector2, so the world point's z is 0 before it is projected to the screen.
	/// </summary>
	public void UpdateDrawing (Vector2 worldPos)
	{
		p2 = Camera.main.WorldToScreenPoint (worldPos);

		SpriteDrawLine (p1, p2);

		// The end point becomes the next segment's start, so successive calls form one continuous
		// stroke.
		p1 = p2;
	}

	public void Clear ()
	{
		for (int i = 0; i < brushSpriteHolder.transform.childCount; i++) {
			Transform child = brushSpriteHolder.transform.GetChild (i);
			if (child.gameObject.activeSelf) {
				child.gameObject.SetActive (false);
				poolSprites.Push (child.gameObject);
			}
		}

		// Only the visible image is reset; the undo texture keeps its last saved state.
		Graphics.Blit (clearTex, bgRenderTexture);

	}

	public void SaveUndo ()
	{
		StartCoroutine (SaveUndo_CR ());

	}

	IEnumerator SaveUndo_CR ()
	{
		// Waits until the frame has been rendered, so camRenderTexture holds the current sprites
		// before they are baked and copied.
		yield return new WaitForEndOfFrame ();

		DumpSpritesToTexture ();

		// camRenderTexture still holds this frame's render, since the sprites just deactivated are
		// not drawn again until the next frame.
		Graphics.Blit (camRenderTexture, undoRenderTexture);
	}

	public void Undo ()
	{
		StartCoroutine (Undo_CR ());


	}

	IEnumerator Undo_CR ()
	{

		yield return new WaitForEndOfFrame (); //To wait until all pixel reading is completed from CheckDumpSpritesToTexture
		Graphics.Blit (undoRenderTexture, bgRenderTexture);
		// Sprites placed since the last save are dropped rather than baked.
		for (int i = 0; i < brushSpriteHolder.transform.childCount; i++) {
			Transform child = brushSpriteHolder.transform.GetChild (i);

			if (child.gameObject.activeSelf) {
				child.gameObject.SetActive (false);
				poolSprites.Push (child.gameObject);
			}
		}
	}

	void Start ()
	{
		// clearTex is a single color, so Blit stretching it onto the screen-sized textures does
		// not change the result.
		int square_size = Mathf.Max (Camera.main.pixelWidth, Camera.main.pixelHeight);
		Color backgroundCol = Camera.main.backgroundColor;
		clearTex = new Texture2D (square_size, square_size);

		cols = clearTex.GetPixels32 ();

		for (int i = 0; i < cols.Length; i++) {
			cols [i] = backgroundCol;
		}

		clearTex.SetPixels32 (cols);
		clearTex.Apply ();

		brushSpriteHolder = new GameObject ();
		brushSpriteHolder.name = "brushSpriteHolder";


		GameObject rtCamObj = new GameObject ();
		rtCamObj.name = "rtCamObj";

		// The copy shares the main camera's settings and pose, so sprites land in camRenderTexture
		// at the same pixels as on screen.
		dupCam = rtCamObj.AddComponent<Camera> ();
		dupCam.CopyFrom (Camera.main);
		dupCam.transform.position = Camera.main.transform.position;
		dupCam.transform.rotation = Camera.main.transform.rotation;

		camRenderTexture = new RenderTexture (Camera.main.pixelWidth, Camera.main.pixelHeight, 0);
		undoRenderTexture = new RenderTexture (Camera.main.pixelWidth, Camera.main.pixelHeight, 0);
		bgRenderTexture = new RenderTexture (Camera.main.pixelWidth, Camera.main.pixelHeight, 0);

		dupCam.targetTexture = camRenderTexture;

		mat.mainTexture = bgRenderTexture;

		// The canvas starts as the background color, and that blank image is also the first undo
		// state.
		Graphics.Blit (clearTex, bgRenderTexture);
		Graphics.Blit (bgRenderTexture, undoRenderTexture);

		// Restricts the copy to the DrawingHidden layer, the layer every brush sprite is put on.
		dupCam.cullingMask = 1 << LayerMask.NameToLayer ("DrawingHidden");

		InitSpritePool ();

		StartCoroutine (CheckDumpSpritesToTexture ());

	}

	void OnDestroy ()
	{
		camRenderTexture.Release ();
		undoRenderTexture.Release ();
		bgRenderTexture.Release ();
	}

	void InitSpritePool ()
	{
		for (int i = 0; i < 200; i++) {
			GameObject sprite = Instantiate (brushSprite);
			sprite.transform.parent = brushSpriteHolder.transform;
			sprite.layer = LayerMask.NameToLayer ("DrawingHidden");
			sprite.SetActive (false);
			poolSprites.Push (sprite);
		}
	}

	void InstantiateBrush (Vector3 pos)
	{
		// Takes screen pixels; ScreenToWorldPoint maps them back to world space and z is fixed at
		// -1.
		Vector3 converted = Camera.main.ScreenToWorldPoint (pos);
		converted.z = -1;

		GameObject sprite = null;
		if (poolSprites.Count > 0) {
			sprite = poolSprites.Pop ();
			sprite.SetActive (true);
		} else {
			sprite = Instantiate (brushSprite);
			sprite.transform.parent = brushSpriteHolder.transform;
			sprite.layer = LayerMask.NameToLayer ("DrawingHidden");
			// A new sprite joins the pool when it is baked, not while it shows its stroke point.
		}

		sprite.transform.position = converted;
		spriteCounter++;
	}


	void InstantiateBrushWP (Vector3 pos)
	{
		pos.z = -1;
		GameObject sprite = null;
		if (poolSprites.Count > 0) {
			sprite = poolSprites.Pop ();
			sprite.SetActive (true);
		} else {
			sprite = Instantiate (brushSprite);
			sprite.transform.parent = brushSpriteHolder.transform;
			sprite.layer = LayerMask.NameToLayer ("DrawingHidden");
		}
		sprite.transform.position = pos;
		spriteCounter++;
	}

	IEnumerator CheckDumpSpritesToTexture ()
	{
		while (true) {
			yield return new WaitForEndOfFrame ();
			// Checked after each frame has rendered, so the baked image includes every sprite
			// placed that frame.
			if (spriteCounter > 150) {
				DumpSpritesToTexture ();
			}
		}
	}

	void DumpSpritesToTexture ()
	{
		// Time.time is constant within a frame, so a second call in the same frame, such as from
		// SaveUndo and the periodic check, does nothing.
		if (lastReadPixels == Time.time)
			return;

		Graphics.Blit (camRenderTexture, bgRenderTexture);
		for (int i = 0; i < brushSpriteHolder.transform.childCount; i++) {
			Transform child = brushSpriteHolder.transform.GetChild (i);
			if (child.gameObject.activeSelf) {
				child.gameObject.SetActive (false);
				poolSprites.Push (child.gameObject);
			}
		}
		spriteCounter = 0;
		lastReadPixels = Time.time;
	}

	/// <summary>
	/// Same integer stepping as the texture version, but each step places a sprite at that screen
	/// pixel; a 300-pixel move in one frame places about 300 sprites, enough on its own to trigger
	/// a bake.
	/// </summary>
	void SpriteDrawLine (Vector2 _p0, Vector2 _p1)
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

		InstantiateBrush (new Vector2 (x0, y0));
		if (dx > dy) {

			fraction = dy - (dx >> 1);
			while (Mathf.Abs (x0 - x1) > 1) {
				if (fraction >= 0) {
					y0 += stepy;
					fraction -= dx;
				}
				x0 += stepx;
				fraction += dy;
				InstantiateBrush (new Vector2 (x0, y0));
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
				InstantiateBrush (new Vector2 (x0, y0));
			}
		}
	}

}
