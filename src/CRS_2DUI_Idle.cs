/*
 * On entering the state, sets the animator's SpeedMultiply parameter to a random value from 0.2 to
 * 2.
 */
using UnityEngine;

public class CRS_2DUI_Idle : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var random = Random.Range(0.2f, 2f);

        animator.SetFloat("SpeedMultiply", random);
    }
}
