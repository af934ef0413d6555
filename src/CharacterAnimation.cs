using UnityEngine;

/// <summary>
/// Drives the character's Animator: triggers, the mech pose, the ragdoll while dying, and the hand
/// that holds the current weapon's grip.
/// </summary>
public class CharacterAnimation : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    // The bone that follows the weapon's grip, e.g. the left hand.
    [SerializeField]
    private Transform ikHand;

    // Parent of the ragdoll bones; their bodies fall freely only in ragdoll mode.
    [SerializeField]
    private Transform ragdollRoot;

    private Transform handIKTarget;
    private bool isRagdoll;

    void Awake()
    {
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
    }

    void LateUpdate()
    {
        // The hand is placed after the animation, so the grip wins over the animated pose.
        if (isRagdoll || handIKTarget == null || ikHand == null)
        {
            return;
        }

        ikHand.position = handIKTarget.position;
        ikHand.rotation = handIKTarget.rotation;
    }

    public void SetTrigger(string triggerName)
    {
        if (animator == null)
        {
            return;
        }

        animator.SetTrigger(triggerName);
    }

    public void ResetTrigger(string triggerName)
    {
        if (animator == null)
        {
            return;
        }

        animator.ResetTrigger(triggerName);
    }

    public void SetHandIKTarget(Weapon weapon)
    {
        handIKTarget = (weapon != null) ? weapon.HandIKTarget : null;
    }

    /// <summary>
    /// On: the animator stops and the ragdoll bones fall with physics. Off: the bones are held by
    /// the animation again.
    /// </summary>
    public void SetRagdollMode(bool isOn)
    {
        isRagdoll = isOn;

        if (animator != null)
        {
            animator.enabled = !isOn;
        }

        if (ragdollRoot == null)
        {
            return;
        }

        foreach (Rigidbody bone in ragdollRoot.GetComponentsInChildren<Rigidbody>())
        {
            bone.isKinematic = !isOn;
        }
        foreach (Collider bone in ragdollRoot.GetComponentsInChildren<Collider>())
        {
            bone.enabled = isOn;
        }
    }

    public void SetMechMode(bool isOn)
    {
        if (animator == null)
        {
            return;
        }

        animator.SetBool("IsMech", isOn);
    }
}
