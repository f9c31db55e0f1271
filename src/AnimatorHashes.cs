/*
 * Precomputes Animator hash IDs once into static readonly fields, so callers set parameters and
 * compare state names by integer rather than hashing strings on each call. The IDs cover the usher
 * intro and outro, highlight feedback, the placeholder state, and a node's text, size, symbol and
 * game parameters.
 */
using UnityEngine;

public static class AnimatorHashes {

	// Layers
	public static readonly int USHERLAYER_USHER_DONE = Animator.StringToHash("USHER.USHER_DONE");

	// Parameter
	public static readonly int USHER_DONE = Animator.StringToHash("USHER_DONE");

	public static readonly int USHER_INTRO = Animator.StringToHash("USHER_INTRO");
	public static readonly int USHER_OUTRO = Animator.StringToHash("USHER_OUTRO");

	public static readonly int HIGHLIGHT = Animator.StringToHash("HIGHLIGHT");
	public static readonly int HIGHLIGHT_ERROR = Animator.StringToHash("HIGHLIGHT_ERROR");
	public static readonly int HIGHLIGHT_LAST = Animator.StringToHash("HIGHLIGHT_LAST");
	public static readonly int HIGHLIGHT_FADED = Animator.StringToHash("HIGHLIGHT_FADED");
	public static readonly int HIGHLIGHT_TRIGGER = Animator.StringToHash("HIGHLIGHT_TRIGGER");
	public static readonly int HIGHLIGHT_RESET = Animator.StringToHash("HIGHLIGHT_RESET");

	/// <summary>
	/// Set as an integer on mirror nodes by DSSGame and DSSSequenceMirrorPool; the values follow
	/// DSSGame's PlaceholderStates order.
	/// </summary>
	public static readonly int PLACEHOLDER = Animator.StringToHash("PLACEHOLDER");

	public static readonly int TEXT = Animator.StringToHash("TEXT");
	public static readonly int SIZE = Animator.StringToHash("SIZE");
	public static readonly int SYMBOL = Animator.StringToHash("SYMBOL");
	public static readonly int GAME = Animator.StringToHash("GAME");
}
