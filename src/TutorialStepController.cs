/*
 * Fires the Active or Inactive trigger on this object's Animator when a tutorial step is switched
 * on or off.
 */
using UnityEngine;

public class TutorialStepController : MonoBehaviour
{
    private Animator Animator
    {
        get
        {
            return gameObject.GetComponent<Animator>();
        }
    }
    
    public void SetActiveStep(bool value)
    {
        if (value)
        {
            Animator.SetTrigger("Active");
        }
        else
        {
            Animator.SetTrigger("Inactive");
        }
    }
}
