/*
 * Builds the lettered and numbered nodes for one round and tracks which node the player must reach
 * next. Awake picks an alphabet by language and a random level from one of two position sets,
 * chosen by the main camera's aspect ratio. It then creates one node per character, keyed by that
 * character, and makes the first one the target. A single index, nextNodeNum, drives every query:
 * MoveToNextTarget and MoveToPreviousTarget shift it, ChangeTargetNode resolves it through the
 * dictionary, and the hit tests cast a ray along +z against node colliders.
 */
using UnityEngine;
using System.Collections.Generic;

public class NodeSequence : MonoBehaviour {
    public GameObject debugText;
    public GameObject nextNode { get { return nextNodeGObj; } }
    public Camera refCamera;
    [SerializeField]
    private GameObject prefab;
    public GameObject refRect;

    public TMTLevels levelStorage;
    public TMTLevels levelStorage16x9;

    public bool reachedLastTarget = false;

    private int nextNodeNum = -1;
    private GameObject nextNodeGObj;
    private DiscNodeController nextNodeController;
    private Transform refRectTransform;

    /// <summary>
    /// Holds the active alphabet; character i is the i-th node to visit, and every node lookup
    /// takes single characters from it.
    /// </summary>
    private string sequence = sequenceEN;
    private const string sequenceEN = "A1B2C3D4E5F6G7H8I9";
    /// <summary>
    /// Awake keeps only the first 18 characters (sequenceEN.Length), so the tail of this string
    /// from the multi-digit numbers onward never becomes a node.
    /// </summary>
    private const string sequenceKR = "가1나2다3라4마5바6사7아8자9차10카11타12파13하";
    private const string sequenceCH = "壹1贰2叁3肆4伍5陆6柒7捌8玖9";
    private const string sequenceJP = "あ1い2う3え4お5か6き7く8け9";
    /// <summary>
    /// Awake joins the first 18 entries of this list into sequence.
    /// </summary>
    private List<char> sequenceAR = new List<char>() {'أ','١','ب','٢','ت','٣','ث','٤','ج','٥','ح','٦','خ','٧','د','٨','ذ','٩'};

    /// <summary>
    /// 18 nodes: each level's position array and each language sequence must hold at least this
    /// many entries.
    /// </summary>
    private readonly int numberOfNodes = sequenceEN.Length;

    private const float distanceFactor = 1.7f;

    private Dictionary<string, GameObject> nodes = new Dictionary<string, GameObject>();

    private int gameVersion;

    public string GetFirstLetter() {
        return sequence.Substring(0, 1);
    }

    void Awake() {
        refRectTransform = refRect.transform;
        // The int overload excludes the maximum, giving 0 to 39, one index per entry in the
        // forty-level default array.
        gameVersion = UnityEngine.Random.Range(0, 40);

        // Substring(0, 18) trims every alphabet to the English length so exactly numberOfNodes
        // nodes are built; an unrecognised language falls back to English.
        if (Strings.currentLanguage == "Korean") {
            sequence = sequenceKR.Substring(0, sequenceEN.Length);
        } else if (Strings.currentLanguage == "Chinese") {
            sequence = sequenceCH.Substring(0, sequenceEN.Length);
        } else if (Strings.currentLanguage == "Japanese") {
            sequence = sequenceJP.Substring(0, sequenceEN.Length);
        } else if (Strings.currentLanguage == "Arabic") {
            sequence = string.Empty;
            for (int i = 0; i < sequenceEN.Length; i++) {
                sequence += sequenceAR[i];
            }
        } else {
            sequence = sequenceEN.Substring(0, sequenceEN.Length);
        }

        // Aspect ratios above 1.59, such as 16:10 (1.6) and 16:9 (1.78), use the 16x9 set; 4:3
        // (1.33) uses the default set.
        if (Camera.main.aspect > 1.59) {
            CreateSequence(levelStorage16x9.levels[gameVersion].positions);
        } else {
            CreateSequence(levelStorage.levels[gameVersion].positions);
        }

        // nextNodeNum starts at -1, so this first call moves it to 0 and makes the first character
        // the target.
        MoveToNextTarget();
        // refRect only supplies the z depth for the nodes, so it is hidden once they exist.
        refRect.SetActive(false);
    }

    public int GetGameVersion() {
        return gameVersion + 1; // levels are reported with 1-based numbering
    }

    /// <summary>
    /// Tests the first node whatever the current target is, with a ray from pos along +z limited to
    /// 100 units.
    /// </summary>
    public bool PosHitsFirstNode(Vector3 pos) {
        RaycastHit hit;
        string key = sequence.Substring(0, 1);
        return nodes[key].GetComponent<Collider>().Raycast(new Ray(pos, Vector3.forward), out hit, 100);
    }


    /// <summary>
    /// True only while the current target is still the first node and pos lies over it.
    /// </summary>
    public bool IsOnFirstNode(Vector3 pos) {
        RaycastHit hit;
        string key = sequence.Substring(0, 1);
        return nextNode.GetComponent<Collider>().Raycast(new Ray(pos, Vector3.forward), out hit, 100) && nextNode == nodes[key];
    }

    public bool IsOnTargetNode(Vector3 pos) {
        RaycastHit hit;
        return nextNode.GetComponent<Collider>().Raycast(new Ray(pos, Vector3.forward), out hit, 100);
    }

    /// <summary>
    /// Skips the current and previous targets, so passing back over the node just left is not an
    /// error; the first other node hit is highlighted and the search stops.
    /// </summary>
    public bool IsOnErrorNode(Vector3 pos) {
        RaycastHit hit;
        foreach (KeyValuePair<string, GameObject> node in nodes) {
            if (node.Value != nextNode && node.Value != GetPreviousTarget()) {
                if (node.Value.GetComponent<Collider>().Raycast(new Ray(pos, Vector3.forward), out hit, 100)) {
                    HighlightError(node.Value);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// At the last index (17) the index is held and reachedLastTarget is set, so the call returns
    /// the last node again.
    /// </summary>
    public GameObject MoveToNextTarget() {
        if (nextNodeNum + 1 == numberOfNodes) { // 1 instead of 0 because the length of the letter string is 1-based while the node index is 0-based
            reachedLastTarget = true;
        } else {
            nextNodeNum++;
        }
        return ChangeTargetNode();
    }

    public Vector3 GetNextTargetPosition() {
        return nextNodeGObj.transform.position;
    }

    public GameObject MoveToPreviousTarget() {
        // At index 0 nothing changes and the current node is returned.
        if (nextNodeNum - 1 < 0) {
            return nextNodeGObj;
        } else {
            nextNodeNum--;
        }

        return ChangeTargetNode();
    }

    public GameObject GetPreviousTarget() {
        // At index 0 the current target itself is returned, which narrows IsOnErrorNode's
        // exclusion to that one node.
        if (nextNodeNum - 1 < 0) {
            return nextNodeGObj;
        } else {
            return nodes[sequence.Substring(nextNodeNum - 1, 1)];
        }
    }

    public void HighlightTarget() {
        nextNodeController.Highlight();
    }

    public void HighlightLastTarget() {
        nextNodeController.HighlightLast();
    }

    public void HighlightError(GameObject gobj) {
        gobj.GetComponent<DiscNodeController>().HighlightError();
    }

    private GameObject ChangeTargetNode() {
        nextNodeGObj = nodes[sequence.Substring(nextNodeNum, 1)];
        nextNodeController = nextNodeGObj.GetComponent<DiscNodeController>();
        return nextNodeGObj;
    }

    private void CreateSequence(Vector3[] nodePositions) {
        string tempS = string.Copy(sequence);
        for (int i = 0; i < numberOfNodes; i++) {
            Vector3 pos = nodePositions[i];
            string nodeLetter = tempS.Substring(i, 1);

            // x and y come from the level data; z is taken from refRect so all nodes lie on one
            // plane.
            var pos2 = new Vector3(pos.x, pos.y, refRectTransform.position.z);
            GameObject node = Instantiate(prefab, pos2, Quaternion.identity);
            node.transform.parent = transform;
            // The name is the sequence character; TMTGame finds the first node by comparing child
            // names with GetFirstLetter.
            node.name = nodeLetter;
            node.GetComponentInChildren<TextMesh>().text = nodeLetter;
            // Dictionary.Add throws on a repeated key, so a sequence with a duplicate character
            // fails here.
            nodes.Add(nodeLetter, node);
        }
    }
};
