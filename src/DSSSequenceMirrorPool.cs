/*
 * Sets each lower-row node up as an empty placeholder. It hides the symbol, shows the overlay,
 * sets the game ID with placeholder 1 and symbol 0, disables the collider and names the node by
 * its id.
 */
using UnityEngine;

public class DSSSequenceMirrorPool : SequencePool {

	protected override void SetupNode ( GameObject node , string id ) {

		DiscNodeController nodeController = node.GetComponent<DiscNodeController>() ;

		node.GetComponent<Animator>().SetInteger ( AnimatorHashes.GAME , DSSGame.GAME_ID ) ;
		// 1 matches PlaceholderStates.EMPTY in DSSGame.
		node.GetComponent<Animator>().SetInteger ( AnimatorHashes.PLACEHOLDER , 1 ) ;

		nodeController.refSymbol.SetActive(false);
		nodeController.OverlayEnabled();
		node.GetComponent<Animator>().SetInteger ( AnimatorHashes.SYMBOL , 0 );

		node.GetComponent<Collider>().enabled = false;

		node.name = id;	

		node.GetComponent<DiscNodeController>().SetupAsWanderer();
	}

}
