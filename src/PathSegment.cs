using System.Collections.Generic;
using UnityEngine;

public class PathSegment : MonoBehaviour {
    List<Vector3> nodes = new List<Vector3>();
    Vector3 lastPositionAdded = Vector3.zero;
    float minSeparationDistance = 0.05f;

    LineRenderer lineRenderer;
    // Start is called before the first frame update
    void Start() {
        lineRenderer = GetComponent<LineRenderer> ();
    }

    // Update is called once per frame
    void Update() {
        // Set the count first; SetPosition rejects indices beyond it.
        lineRenderer.positionCount = nodes.Count;
        int i = 0;
        foreach (Vector3 node in nodes) {
            lineRenderer.SetPosition(i, node);
            i++;
        }
    }

    public void AddFirst(Vector3 pos){
        pos.z = 0;
        nodes.Add(pos);
        lastPositionAdded = pos;
    }

    public void Add(Vector3 pos) {
        pos.z = 0;
        // Measured from the last kept point, so slow strokes still grow; a point exactly 0.05 away
        // is dropped.
        if (Vector3.Distance(lastPositionAdded, pos) > minSeparationDistance) {
            nodes.Add (pos);
            lastPositionAdded = pos;
        }
    }

   

   
}
