/*
 * Serializable level data: node positions per level, grouped in a level asset.
 */
using UnityEngine;

[System.Serializable]
public class TMTLevel {
    public Vector3[] positions = new Vector3[18];
}

public class TMTLevels : ScriptableObject {
    public TMTLevel[] levels = new TMTLevel[40];
}
