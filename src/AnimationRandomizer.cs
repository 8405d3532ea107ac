/*
 * Restarts the animator's current state on the chosen layer at a random normalized time from 0 to
 * 1, so identical objects animate out of step.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimationRandomizer : MonoBehaviour
{
    [Tooltip("Index of the layer of the default state")]
    public int _layerIndex;

    // Use this for initialization
    void Start()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play(animator.GetCurrentAnimatorStateInfo(_layerIndex).fullPathHash, -1, Random.Range(0.0f, 1.0f));
    }
}
