/*
 * Sets each top-row node up to show its id as text, and names it by that id, which StartGame later
 * copies back into the text; the collider is disabled.
 */
using UnityEngine;

public class DSSSequencePool : SequencePool {

	protected override void SetupNode ( GameObject node , string id ) {

		node.GetComponent<Animator>().SetInteger ( AnimatorHashes.GAME , DSSGame.GAME_ID ) ;
		node.GetComponent<Animator>().SetBool ( AnimatorHashes.TEXT , true ) ;
		node.GetComponentInChildren <TextMesh>().text = id;

		node.GetComponent<Collider>().enabled = false;

		node.name = id;	

		node.GetComponent<DiscNodeController>().SetupAsWanderer();
	}

}
