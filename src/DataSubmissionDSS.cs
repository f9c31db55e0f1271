/*
 * Holds one DSS submission as a serializable value: 22 numbered c items, six cg fields and a
 * token, with each int left at 0 until it is assigned.
 */
using UnityEngine;

[System.Serializable]
 public struct DataSubmissionDSS
 {
    public int weltatia_c001;
    public int weltatia_c002;
    public int weltatia_c003;
    public int weltatia_c004;
    public int weltatia_c005;
    public int weltatia_c006;
    public int weltatia_c007;
    public int weltatia_c008;
    public int weltatia_c009;
    public int weltatia_c010;
    public int weltatia_c011;
    public int weltatia_c012;
    public int weltatia_c013;
    public int weltatia_c014;
    public int weltatia_c015;
    public int weltatia_c016;
    public int weltatia_c017;
    public int weltatia_c018;
    public int weltatia_c019;
    public int weltatia_c020;
    public int weltatia_c021;
    public int weltatia_c022;
    public int weltatia_cg001;
    public int weltatia_cg002;
    public int weltatia_cg003;
    /// <summary>
    /// Unlike the int fields around it, cg004 is a string, so it stays null when never set.
    /// </summary>
    public string weltatia_cg004;
    public int weltatia_cg005;
    public int weltatia_cg006;
    /// <summary>
    /// The token is a string and stays null until it is assigned.
    /// </summary>
    public string renritroToken;
}
