using UnityEngine;

/// <summary>
/// Runs in the editor as well, so the layout updates while editing.
/// </summary>
[ExecuteInEditMode] 
public class Distribute : MonoBehaviour {

	public GameObject debugText;
	public float width = 5.15f;
	public string elements = "ABCDEF";
	public Camera refCamera;
	public GameObject prefab;

	private int numberOfNodes;
	private float xStart;
	private float xSpacing;

	private Transform _transform;

	// Use this for initialization
	void Start () {

		// inject actual values for numberOfNodes & width;
		numberOfNodes = elements.Length;
		xStart = - width / 2;
		// With the default six elements the spacing is 5.15 / 5 = 1.03; one element has no spacing.
		xSpacing = numberOfNodes > 1 ? width / (numberOfNodes - 1 ) : 0;

		_transform = this.transform;

		Check ();
	}

	// Update is called once per frame
	void Update () {

		Check ();

	}

	private void Check () {

		// Rebuilds only when the child count differs from the number of elements.
		if (_transform.childCount == numberOfNodes) {
			PositionChildren ();
		} else {
			// Destroys immediately because children made in edit mode must go at once, before the
			// rebuild; from the last child, so none is skipped.
			for (int i = _transform.childCount - 1; i >= 0; i--) {
				DestroyImmediate(_transform.GetChild(i).gameObject);
			}
			
			CreateChildren();
			PositionChildren ();			
		}


	}

	private void CreateChildren () {

		for (int i = 0; i < numberOfNodes; i++) {

			GameObject _object = GameObject.Instantiate ( this.prefab, Vector3.zero, Quaternion.identity);

			_object.transform.parent = this._transform;

		}

	}

	private void PositionChildren() {

		int i = 0;
		string glyph;
		foreach ( Transform child in this.transform ) {

			child.localPosition = new Vector3 ( xStart + xSpacing * i, 0, 0);

			// Child order sets each glyph, and child names are set to match it.
			glyph = elements.Substring ( i , 1 );
			
			child.GetComponentInChildren <TextMesh>().text = glyph;
			child.name = glyph;
			
			i++;
		}

	}

	// Called by Unity if requested to draw Gizmos;
	void OnDrawGizmos () {

		Gizmos.color = new Color (1, 1, 1, .5F);

		Gizmos.DrawCube ( this.transform.position, new Vector3 (this.width, .5f, .5f));

	}

	// This can be used for debugging;
	void OnGUI () {

		// Also runs the layout check on every GUI event.
		this.Check ();

	}

}
