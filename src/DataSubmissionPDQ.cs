/*
 * Serializable PDQ submission with six pdq5 item ints, three pg ints, a pg004 string and a token,
 * each int defaulting to 0.
 */
using UnityEngine;

[System.Serializable]
 public struct DataSubmissionPDQ
 {
     public int weltatia_pdq5001;
     public int weltatia_pdq5002;
     public int weltatia_pdq5003;
     public int weltatia_pdq5004;
     public int weltatia_pdq5005;
     public int weltatia_pdq5006;
     public int weltatia_pg001;
     public int weltatia_pg002;
     public int weltatia_pg003;
     public string weltatia_pg004;
     public string renritroToken;
}
