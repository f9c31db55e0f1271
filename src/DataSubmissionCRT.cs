using UnityEngine;

/// <summary>
/// Field names are the serialized keys, so renaming one changes the submitted record. Unset ints
/// stay 0, so an unanswered item looks like a 0 answer, and renritroToken stays null until it is
/// set.
/// </summary>
[System.Serializable]
 public struct DataSubmissionCRT
 {
     public int weltatia_s001;
     public int weltatia_s002;
     public int weltatia_s003;
     public int weltatia_s004;
     public int weltatia_s005;
     public int weltatia_s006;
     public int weltatia_s007;
     public int weltatia_s008;
     public int weltatia_s009;
     public int weltatia_s010;
     public int weltatia_s011;
     public int weltatia_s012;
     public int weltatia_s013;
     public int weltatia_s014;
     public int weltatia_s015;
     public int weltatia_s016;
     public int weltatia_s017;
     public int weltatia_s018;
     public int weltatia_s019;
     public int weltatia_s020;
     public int weltatia_s021;
     public int weltatia_s022;
     public int weltatia_s023;
     public int weltatia_s024;
     public int weltatia_s025;
     public int weltatia_s026;
     public int weltatia_sg001;
     public int weltatia_sg002;
     public int weltatia_sg003;
     public string weltatia_sg004;
     public int weltatia_sg005;
     public int weltatia_sg006;
     public string renritroToken;
}
