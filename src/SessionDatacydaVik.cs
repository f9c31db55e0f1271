/*
 * Two serializable structs. The first is a small record of two strings, an int and a bool. The
 * second is a wide, all-int record whose item fields line up with those of the PDQ, CRT, TBT, DSS
 * and TMT submission structs. It is followed by a single g001 to g006 run in place of the per-task
 * pg, sg, syg, cg and tg groups.
 */
using UnityEngine;

/// <summary>
/// Script to store the given Untiy JSON files in struct form.
/// </summary>
[System.Serializable]
public struct SessionDatacydaVik
{
    /// <summary>
    /// Until set, field1 and field2 are null, field3 is 0 and field4 is false.
    /// </summary>
    public string field1;
    public string field2;
    public int field3;
    public bool field4;
}

/// <summary>
/// Gathers the item fields of the PDQ, CRT, TBT, DSS and TMT submissions under identical names, so
/// values can be copied field by field. It carries no renritroToken. Its six g fields are all ints,
/// so a g004 string from a submission struct needs converting before it fits here.
/// </summary>
[System.Serializable]
 public struct SessionDatacydaVikWip
 {
     /// <summary>
     /// The six PDQ items come first and are typed as int, as in the PDQ submission, not as
     /// PDQAnswer.
     /// </summary>
     public int weltatia_pdq5001;
     public int weltatia_pdq5002;
     public int weltatia_pdq5003;
     public int weltatia_pdq5004;
     public int weltatia_pdq5005;
     public int weltatia_pdq5006;
     /// <summary>
     /// Only pg001 to pg003 appear here; the PDQ submission's pg004 string has no field of the same
     /// name.
     /// </summary>
     public int weltatia_pg001;
     public int weltatia_pg002;
     public int weltatia_pg003;
     /// <summary>
     /// The 26 s items match the CRT submission's s001 to s026.
     /// </summary>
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
     /// <summary>
     /// The 22 sy items line up with the TBT submission's sy fields.
     /// </summary>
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
     /// <summary>
     /// The 22 c items line up with the DSS submission's c fields.
     /// </summary>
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
     /// <summary>
     /// The 24 t items line up with the TMT submission's t fields.
     /// </summary>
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
     /// <summary>
     /// No submission struct shown uses these exact g names, since each uses its own prefix such as
     /// sg, syg, cg or tg. Filling them therefore needs an explicit choice of which task's values
     /// go into the one shared run.
     /// </summary>
     public int weltatia_g001;
     public int weltatia_g002;
     public int weltatia_g003;
     public int weltatia_g004;
     public int weltatia_g005;
     public int weltatia_g006;
 }
