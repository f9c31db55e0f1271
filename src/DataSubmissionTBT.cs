/*
 * Serializable TBT submission holding 22 numbered sy items, six syg fields and a token, laid out
 * like the DSS struct with sy in place of c.
 */
using UnityEngine;

[System.Serializable]
 public struct DataSubmissionTBT
 {
     public int weltatia_sy001;
     public int weltatia_sy002;
     public int weltatia_sy003;
     public int weltatia_sy004;
     public int weltatia_sy005;
     public int weltatia_sy006;
     public int weltatia_sy007;
     public int weltatia_sy008;
     public int weltatia_sy009;
     public int weltatia_sy010;
     public int weltatia_sy011;
     public int weltatia_sy012;
     public int weltatia_sy013;
     public int weltatia_sy014;
     public int weltatia_sy015;
     public int weltatia_sy016;
     public int weltatia_sy017;
     public int weltatia_sy018;
     public int weltatia_sy019;
     public int weltatia_sy020;
     public int weltatia_sy021;
     public int weltatia_sy022;
     public int weltatia_syg001;
     public int weltatia_syg002;
     public int weltatia_syg003;
     /// <summary>
     /// syg004 is the only string among the syg fields, so it defaults to null rather than 0.
     /// </summary>
     public string weltatia_syg004;
     public int weltatia_syg005;
     public int weltatia_syg006;
     /// <summary>
     /// The token is a string and reads as null until assigned.
     /// </summary>
     public string renritroToken;
 }
