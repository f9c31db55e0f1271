/*
 * Two enums listing a disc node's three kinds and its three size steps.
 */
using UnityEngine;
using UnityEngine.UI;

public enum DiscNodeTypes {
	SYMBOL,
	BUTTON,
	TEXT
}

public enum DiscNodeSizes {
    SIZE_0,
    SIZE_1,
    SIZE_2,
}
