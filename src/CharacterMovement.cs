/*
 * Moves and rotates the character's Rigidbody on the owning client and feeds the resulting
 * velocity to PhotonTransformView for synchronization, while remote copies stay kinematic. Ground
 * contact is tested every physics step with a capsule cast and decides whether input may set
 * horizontal velocity. MoveAndRotateByControl turns and sets velocity from input, whereas
 * MoveAndRotateByNavAgent only turns and reports a velocity supplied by the caller. TryGetForce
 * launches the body for knockback, stopping CharacterAI navigation first.
 */
using UnityEngine;
using UnityEngine.AI;

public class CharacterMovement : Photon.PunBehaviour
{
    [SerializeField]
    private bool isOnGround;
    /// <summary>
    /// Set to Vector3.up on every ground check; used as the plane for projecting input and as the
    /// up vector for rotations.
    /// </summary>
    private Vector3 groundNormal;

    protected PhotonTransformView photonTransformView;
    private Rigidbody rigidbodyToUse;
    private CapsuleCollider colliderToUse;
    private NavMeshAgent navAgentToUse;
    [SerializeField] private float moveSpeedMultiplier = 1f;
    [SerializeField] private float groundCheckDistance = 0.1f;

    public float MoveSpeedMultiplier { get { return moveSpeedMultiplier; } }
    public bool IsOnGround { get { return isOnGround; } }
    public float CurrentYSpeed { get { return rigidbodyToUse.velocity.y; } }

    void Awake()
    {
        rigidbodyToUse = GetComponent<Rigidbody>();
        colliderToUse = GetComponent<CapsuleCollider>();
        navAgentToUse = GetComponent<NavMeshAgent>();
        photonTransformView = GetComponent<PhotonTransformView>();

        if (!photonView.isMine)
        {
            rigidbodyToUse.isKinematic = true;
        }
        else
        {
            // Only yaw is left free, so physics cannot tip the character over.
            rigidbodyToUse.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
    }

    void FixedUpdate()
    {
        CheckGroundStatus();
    }

    public void Reset(Vector3 newPosition)
    {
        if (!photonView.isMine)
        {
            return;
        }

        rigidbodyToUse.position = newPosition;
        // Teleports to the new position facing 45 degrees of yaw with all motion cleared.
        rigidbodyToUse.MoveRotation(Quaternion.Euler(0.0f, 45.0f, 0.0f));
        rigidbodyToUse.velocity = Vector3.zero;
        rigidbodyToUse.angularVelocity = Vector3.zero;
    }

    public void ApplyBonusSpeed(int bonusAmount)
    {
        // Compounds, e.g. 1.0 with 20 gives 1.2, and another 20 gives 1.44.
        moveSpeedMultiplier += moveSpeedMultiplier * bonusAmount / 100.0f;
    }

    public void MoveAndRotateByControl(Vector3 moveDirection, Vector3 aimDirection)
    {
        if (!photonView.isMine || !colliderToUse.enabled)
        {
            return;
        }


        // ClampMagnitude caps input length at 1 so diagonal input is not faster.
        var projectedMoveDir = Vector3.ProjectOnPlane(Vector3.ClampMagnitude(moveDirection, 1), groundNormal);
        var projectedAimDir = Vector3.ProjectOnPlane(Vector3.ClampMagnitude(aimDirection, 1), groundNormal);

        // Aim direction takes priority over move direction for facing; each call turns 10 times
        // fixedDeltaTime of the way, e.g. 0.2 at 0.02 s, and snaps once within 1 degree.
        if (projectedAimDir != Vector3.zero)
        {
            float slerpRatio = Time.fixedDeltaTime * 10;
            Quaternion targetRotation = Quaternion.LookRotation(projectedAimDir, groundNormal);
            if (Quaternion.Angle(transform.rotation, targetRotation) <= 1.0f)
            {
                rigidbodyToUse.MoveRotation(targetRotation);
            }
            else
            {
                rigidbodyToUse.MoveRotation(Quaternion.Slerp(transform.rotation, targetRotation, slerpRatio));
            }
        }
        else if (projectedMoveDir != Vector3.zero)
        {
            float slerpRatio = Time.fixedDeltaTime * 5;
            Quaternion targetRotation = Quaternion.LookRotation(projectedMoveDir, groundNormal);
            if (Quaternion.Angle(transform.rotation, targetRotation) <= 1.0f)
            {
                rigidbodyToUse.MoveRotation(targetRotation);
            }
            else
            {
                rigidbodyToUse.MoveRotation(Quaternion.Slerp(transform.rotation, targetRotation, slerpRatio));
            }
        }

        // Cleared so collisions do not leave the body spinning.
        rigidbodyToUse.angularVelocity = Vector3.zero;

    	// use rigidbody.velocity instead of rigidbody.AddForce
        if (isOnGround)
        {
            // Velocity is set only on the ground; in the air the body keeps its momentum and
            // gravity, and horizontal speed is input length times moveSpeedMultiplier.
            rigidbodyToUse.velocity = new Vector3(projectedMoveDir.x * moveSpeedMultiplier, rigidbodyToUse.velocity.y, projectedMoveDir.z * moveSpeedMultiplier);
        }

        // match current calculated velocity to photonview synctransform
        if (isOnGround)
        {
            // On the ground the vertical part is sent as zero.
            photonTransformView.SetSynchronizedValues(new Vector3(rigidbodyToUse.velocity.x, 0.0f, rigidbodyToUse.velocity.z), 0.0f);
        }
        else
        {
            photonTransformView.SetSynchronizedValues(rigidbodyToUse.velocity, 0.0f);
        }
    }

    /// <summary>
    /// Does not touch Rigidbody velocity; it only turns, more slowly than control input does, and
    /// reports the given velocity for sync.
    /// </summary>
    public void MoveAndRotateByNavAgent(Vector3 moveVelocity, Vector3 aimDirection)
    {
        if (!photonView.isMine || !colliderToUse.enabled)
        {
            return;
        }

        var projectedAimDir = Vector3.ProjectOnPlane(Vector3.ClampMagnitude(aimDirection, 1), groundNormal);

        if (projectedAimDir != Vector3.zero)
        {
            float slerpRatio = Time.fixedDeltaTime * 2.5f;
            Quaternion targetRotation = Quaternion.LookRotation(projectedAimDir, groundNormal);
            if (Quaternion.Angle(transform.rotation, targetRotation) <= 1.0f)
            {
                rigidbodyToUse.MoveRotation(targetRotation);
            }
            else
            {
                rigidbodyToUse.MoveRotation(Quaternion.Slerp(transform.rotation, targetRotation, slerpRatio));
            }
        }

        rigidbodyToUse.angularVelocity = Vector3.zero;

        // match current calculated velocity to photonview synctransform
        if (isOnGround)
        {
            photonTransformView.SetSynchronizedValues(new Vector3(moveVelocity.x, 0.0f, moveVelocity.z), 0.0f);
        }
        else
        {
            photonTransformView.SetSynchronizedValues(moveVelocity, 0.0f);
        }
    }

    void CheckGroundStatus()
    {
        RaycastHit hitInfo;
        var topSphereCenter = rigidbodyToUse.position + new Vector3(0.0f, colliderToUse.height - colliderToUse.radius, 0.0f);
        // The bottom sphere is raised by groundCheckDistance and the cast covers twice that, so
        // with 0.1 it finds surfaces up to 0.1 below the collider's base.
        var bottomSphereCenter = rigidbodyToUse.position + new Vector3(0.0f, colliderToUse.radius, 0.0f) + new Vector3(0.0f, groundCheckDistance, 0.0f);
        bool hitOccured = Physics.CapsuleCast(topSphereCenter, bottomSphereCenter, colliderToUse.radius, Vector3.down, out hitInfo,
        groundCheckDistance + groundCheckDistance
        );

        if (hitOccured)
        {
            isOnGround = true;
            // Both branches use Vector3.up, so slopes never tilt the movement plane.
            groundNormal = Vector3.up;
        }
        else
        {
            isOnGround = false;
            groundNormal = Vector3.up;
        }
    }

    public void SetPhysicsApplied(bool isOn, bool shouldResetVelocity = true)
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Owner-only; turning physics off can keep the current velocity if shouldResetVelocity is
        // false.
        if (isOn)
        {
            rigidbodyToUse.isKinematic = false;
        }
        else
        {
            rigidbodyToUse.isKinematic = true;
            if (shouldResetVelocity)
            {
                rigidbodyToUse.velocity = Vector3.zero;
                rigidbodyToUse.angularVelocity = Vector3.zero;
            }
        }
    }

    public void SetMechMode(bool isOn)
    {
        // A mech uses a larger capsule and agent radius; this runs on any client that calls it.
        if (isOn)
        {
            colliderToUse.center = new Vector3(0.0f, 1.3f, 0.0f);
            colliderToUse.radius = 1.2f;
            colliderToUse.height = 2.6f;

            navAgentToUse.radius = 1.2f;
        }
        else
        {
            colliderToUse.center = new Vector3(0.0f, 1.0f, 0.0f);
            colliderToUse.radius = 0.75f;
            colliderToUse.height = 2.0f;

            navAgentToUse.radius = 0.75f;
        }
    }

    public bool TryGetForce(Vector3 giverPosition, Vector3 forceVector)
    {
        if (!photonView.isMine)
        {
            return false;
        }

        // Refuses knockback on remote copies, on kinematic bodies, and on airborne characters, as
        // judged by the ground check or by the agent when navigation is on.
        if (rigidbodyToUse.isKinematic)
        {
            return false;
        }

        CharacterAI characterAI = GetComponent<CharacterAI>();
        if (!characterAI.IsNavEnabled && !isOnGround)
        {
            return false;
        }
        if (characterAI.IsNavEnabled && !characterAI.IsNavOnGround)
        {
            return false;
        }

        characterAI.StopNav();
        // Lifts the body above both its own height and the giver's by two groundCheckDistance,
        // e.g. 0.2; the re-check then no longer finds the ground 0.1 below the base, so isOnGround
        // turns false and control input does not overwrite the launch velocity.
        rigidbodyToUse.position = new Vector3(rigidbodyToUse.position.x, Mathf.Max(giverPosition.y, rigidbodyToUse.position.y) + groundCheckDistance * 2.0f, rigidbodyToUse.position.z);
        CheckGroundStatus();
        rigidbodyToUse.velocity = forceVector;
        rigidbodyToUse.angularVelocity = Vector3.zero;
        return true;
    }

    public void UseCollider(bool isOn)
    {
        // A disabled collider also makes both Move methods return early.
        colliderToUse.enabled = isOn;
    }
}
