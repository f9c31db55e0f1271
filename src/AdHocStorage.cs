/*
 * Collects one list of completed records per module type; as an AbstractStorage subclass, each
 * list is saved and loaded as a nested List field.
 */
using System.Collections.Generic;
using UnityEngine;


public class AdHocStorage : AbstractStorage
{
    public List<CRTStorage> CRTModulesCompleted = new List<CRTStorage>();
    public List<NBackStorage> NBackModulesCompleted = new List<NBackStorage>();
    public List<DSSTStorage> DSSTModulesCompleted = new List<DSSTStorage>();
    public List<TMTStorage> TMTModulesCompleted = new List<TMTStorage>();
    public List<QuestionaireStorage> QuestionaireModulesCompleted = new List<QuestionaireStorage>();
}
