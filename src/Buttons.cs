/*
 * Builds a row of six button nodes at start: it instantiates the prefab six times under this
 * object, then spreads the children evenly across width and labels them 1 to 6 as buttons.
 * CreateChildren must run before PositionChildren, because positioning walks the children that
 * already exist.
 */
using UnityEngine;

public class Buttons : MonoBehaviour {

	private int TOTAL_BUTTONS = 6;
	public float width = 5.15f;
	public Camera refCamera;
	public GameObject prefab;

	private float xStart;
	private float xSpacing;

	// Reference to transform;
	private Transform _transform;

	// Use this for initialization
	void Start () {

		// inject actual values for width;
		xStart = - width / 2;
		// With the default width of 5.15 the buttons sit 5.15 / 5 = 1.03 apart, from -2.575 to
		// +2.575, so the outer two land at the ends of the gizmo bar.
		xSpacing = width / ( TOTAL_BUTTONS - 1);

		_transform = this.transform;
		
		CreateChildren();
		PositionChildren ();
	}


	private void CreateChildren () {

		for (int i = 0; i < TOTAL_BUTTONS; i++) {

			GameObject _object = GameObject.Instantiate ( this.prefab, Vector3.zero, Quaternion.identity);

			_object.transform.parent = this._transform;

		}

	}

	private void PositionChildren() {

		int i = 0;
		int buttonID;
		foreach ( Transform child in this.transform ) {

			child.localPosition = new Vector3 ( xStart + xSpacing * i, 0, 0);

			DiscNodeController discController = child.GetComponent<DiscNodeController>();

			buttonID = i + 1;

			// Every child must carry a DiscNodeController, and its label is its 1-based position.
			discController.SetupAsButton( buttonID.ToString() );


			i++;
		}

	}

	// Called by Unity if requested to draw Gizmos;
	void OnDrawGizmos () {

		Gizmos.color = new Color (1, 1, 1, .5F);

		Gizmos.DrawCube ( this.transform.position, new Vector3 (this.width, .5f, .5f));

	}

}
