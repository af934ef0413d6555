using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The bot side of a character: its NavMeshAgent. A character whose agent is disabled is moved by
/// its player's controls.
/// </summary>
public class CharacterAI : MonoBehaviour
{
    private NavMeshAgent navAgentToUse;

    public bool IsNavEnabled
    {
        get { return navAgentToUse != null && navAgentToUse.enabled; }
    }

    public bool IsNavOnGround
    {
        get { return IsNavEnabled && navAgentToUse.isOnNavMesh; }
    }

    void Awake()
    {
        navAgentToUse = GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// Drops the current path, so the agent does not keep walking to an old target
    /// (after a knockback, or while dying).
    /// </summary>
    public void StopNav()
    {
        if (!IsNavOnGround)
        {
            return;
        }

        navAgentToUse.isStopped = true;
        navAgentToUse.ResetPath();
    }
}
