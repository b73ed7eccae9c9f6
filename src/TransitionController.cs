/*
 * Plays the transition animation by key: A sets the Animator's In trigger and S its Out trigger.
 */
using UnityEngine;

public class TransitionController : MonoBehaviour
{
    private Animator animator;

    void Start()
    {
        // The Animator must sit on the same GameObject.
        animator = GetComponent<Animator>();
    }

    private void Update()
    {
      if(Input.GetKeyDown(KeyCode.A))
            {
                animator.SetTrigger("In");
            }
       if(Input.GetKeyDown(KeyCode.S))
            {
                animator.SetTrigger("Out");
            }
    }
}
