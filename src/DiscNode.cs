/*
 * Satisfies ISequenceNode with a Setup that ignores its id.
 */
using UnityEngine;

public class DiscNode : MonoBehaviour , ISequenceNode {

	public void Setup (string id) {

	}
}
