/*
 * Passes each selection change to a boolean Animator parameter named by AnimationName, so an
 * animation can react to being selected or deselected.
 */
using UnityEngine;

public class AnimationOnSelected : OnSelectionBase
{
    [ComponentReference]
    Animator Animator;
    public string AnimationName = "Selected";

    protected override void OnSelectionChanged(bool value)
    {
        Animator.SetBool(AnimationName, value);
    }

    void Awake()
    {
        ComponentReference.Init(this);
    }
}
