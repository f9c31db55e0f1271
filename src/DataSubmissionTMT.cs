/*
 * Serializable TMT submission with 24 numbered t items, six tg fields and a token; a field left
 * unassigned reads as 0 and cannot be told apart from an answer of 0.
 */
using UnityEngine;

[System.Serializable]
 public struct DataSubmissionTMT
 {
     public int weltatia_t001;
     public int weltatia_t002;
     public int weltatia_t003;
     public int weltatia_t004;
     public int weltatia_t005;
     public int weltatia_t006;
     public int weltatia_t007;
     public int weltatia_t008;
     public int weltatia_t009;
     public int weltatia_t010;
     public int weltatia_t011;
     public int weltatia_t012;
     public int weltatia_t013;
     public int weltatia_t014;
     public int weltatia_t015;
     public int weltatia_t016;
     public int weltatia_t017;
     public int weltatia_t018;
     public int weltatia_t019;
     public int weltatia_t020;
     public int weltatia_t021;
     public int weltatia_t022;
     public int weltatia_t023;
     public int weltatia_t024;
     public int weltatia_tg001;
     public int weltatia_tg002;
     public int weltatia_tg003;
     /// <summary>
     /// tg004 is a string among int neighbours, so it defaults to null.
     /// </summary>
     public string weltatia_tg004;
     public int weltatia_tg005;
     public int weltatia_tg006;
     /// <summary>
     /// The token stays null until assigned.
     /// </summary>
     public string renritroToken;
}
