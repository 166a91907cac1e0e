/*
 * Forwards animator state enter and exit events as messages that carry a configured state name.
 * Scripts on the animator's GameObject can then react to named states.
 */
using UnityEngine;

public class StateMachineEventTrigger : StateMachineBehaviour
{
    [SerializeField]
    string m_StateName;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Without a configured name the event is dropped.
        if (string.IsNullOrEmpty(m_StateName))
            return;

        // DontRequireReceiver avoids an error when no component handles the message.
        animator.SendMessage("OnStateEnter", m_StateName, SendMessageOptions.DontRequireReceiver);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (string.IsNullOrEmpty(m_StateName))
            return;

        animator.SendMessage("OnStateExit", m_StateName, SendMessageOptions.DontRequireReceiver);
    }
}
