/*
 * Switches a character's HUD guide between an ally object and an enemy object by its relation to
 * the local player's character. LateUpdate finds the local CharacterTeam once through the Photon
 * player's TagObject. In team deathmatch it re-checks every frame by comparing team values; in
 * other modes it decides only once. SetColor does the switching and can be called directly, but in
 * team deathmatch the next LateUpdate overrides it.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

public class FollowingHUDTeamGuideLine : MonoBehaviour
{
    // PRIVATE INSPECTOR

    [SerializeField]
    private Transform allyGuide;
    [SerializeField]
    private Transform enemyGuide;

    [SerializeField]
    private CharacterTeam targetCharacterTeam;

    // PRIVATE

    private CharacterTeam local0thCharacterTeam;

    /// <summary>
    /// Latches the first decision outside team deathmatch; once it is set, a new
    /// TargetCharacterTeam is not re-checked there.
    /// </summary>
    private bool isColorAssigned;

    // PUBLIC DATATYPE
    public CharacterTeam TargetCharacterTeam
    {
        get
        {
            return targetCharacterTeam;
        }
        set
        {
            targetCharacterTeam = value;
        }
    }

    // PRIVATE METHOD

    void LateUpdate()
    {
        // TagObject must hold the local character's GameObject, because the cast throws for any
        // other type.
        if (local0thCharacterTeam == null && PhotonNetwork.player.TagObject != null)
        {
            // Looked up lazily because the local character may not exist yet; until TagObject
            // holds it, neither guide is switched.
            local0thCharacterTeam = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterTeam>();
        }

        if (RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
        {
            // While either team is missing or NONE, the guides keep whatever state they already
            // had.
            if (targetCharacterTeam != null && targetCharacterTeam.Team != CharacterTeamType.NONE && local0thCharacterTeam != null && local0thCharacterTeam.Team != CharacterTeamType.NONE)
            {
                isColorAssigned = true;

                if (local0thCharacterTeam.Team == targetCharacterTeam.Team)
                {
                    // Ally
                    SetColor(true);
                }
                else
                {
                    // Enemy
                    SetColor(false);
                }
            }
        }
        else
        {
            if (!isColorAssigned)
            {
                isColorAssigned = true;

                // Compares component references, not teams: only the local character's own guide
                // gets the ally object, and every other character gets the enemy one.
                if (local0thCharacterTeam == targetCharacterTeam)
                {
                    // Me
                    SetColor(true);
                }
                else
                {
                    // Enemy
                    SetColor(false);
                }
            }
        }
    }

    // PUBLIC METHOD

    public void SetColor(bool isAlly)
    {
        if (isAlly)
        {
            allyGuide.gameObject.SetActive(true);
            enemyGuide.gameObject.SetActive(false);
        }
        else
        {
            allyGuide.gameObject.SetActive(false);
            enemyGuide.gameObject.SetActive(true);
        }
    }
}
