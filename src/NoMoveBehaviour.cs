/*
 * When a state is entered, maps two named No Move states to fixed Locator values. If the value
 * differs from the current one, it fires LocatorChange and stores the new value.
 */
using UnityEngine;

public class NoMoveBehaviour : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		int pos = animator.GetInteger("Locator");
		int tmp = pos;
		if (stateInfo.IsName("Base Layer.No Move.Hand One")) tmp = 231;
		if (stateInfo.IsName("Base Layer.No Move.Hand On Hip")) tmp = 14;
		// Any other state leaves tmp equal to pos, so nothing is set.
		if (tmp != pos) {
			animator.SetTrigger("LocatorChange");
			animator.SetInteger("Locator", tmp);
		}
	}
}
