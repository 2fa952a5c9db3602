/*
 * When a state is entered, maps two named No Move states to fixed Locator values. If the value
 * differs from the current one, it fires LocatorChange and stores the new value.
 */
using UnityEngine;

public class NoMoveBehaviour : StateMachineBehaviour {

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		int pos = animator.GetInteger("Locator");
		int locator = pos;
		if (stateInfo.IsName("Base Layer.No Move.Hand One")) locator = (int)JalbevikMotion.JalbevikLocator.Locator_23_1;
		if (stateInfo.IsName("Base Layer.No Move.Hand On Hip")) locator = (int)JalbevikMotion.JalbevikLocator.Locator_14;
		// Any other state leaves locator equal to pos, so nothing is set.
		if (locator != pos) {
			animator.SetTrigger("LocatorChange");
			animator.SetInteger("Locator", locator);
		}
	}
}
