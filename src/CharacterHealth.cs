/*
 * Tracks a character's hit points and temporary extra hit points, stored as Photon player custom
 * properties keyed by character ID, and turns damage, healing, falling out of the level and death
 * into networked effects. The public Receive methods can run on any client; they send RPCs only to
 * the owning client, which is the only one that writes the HP properties, and every client
 * refreshes its cached hp fields in OnPhotonPlayerPropertiesChanged. When HP reaches zero the
 * owner sends kill, assist and kill-feed RPCs and switches the character to DYING. The shield and
 * the extra-HP drain run as coroutines on whichever client turns them on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CharacterHealth : Photon.PunBehaviour
{
    private CharacterState characterState;
    private CharacterAnimation characterAnimation;
    private TimeController timeController;
    private TeamController teamController;
    private UIViewFloatingHUD uiViewFloatingHUD;
    private UIViewFeedHUD uiViewFeedHUD;

    /// <summary>
    /// Height at or below which the owner's character dies; Start replaces it with the y position
    /// of an object named "DeadZoneOverride" when the scene has one.
    /// </summary>
    [SerializeField]
    private float deadZoneY = -10.0f;

    /// <summary>
    /// Also the denominator of LeftHP and the heal cap in RPCAddHP; ApplyBonusHP overwrites it with
    /// 100 plus the bonus, so the serialized value only holds until then.
    /// </summary>
    [SerializeField]
    private int maxHP = 100;
    [SerializeField]
    private int maxAdditionalHP = 1000;

    /// <summary>
    /// Local flag only; RPCReduceHP reads it on the owning client, so the shield blocks damage only
    /// when it was turned on there.
    /// </summary>
    private bool isShielded = false;
    [SerializeField]
    private Transform shieldVisual;
    [SerializeField]
    private float shieldDuration = 1.0f;

    /// <summary>
    /// Keeps TurnOnAdditionalHP from starting a second drain coroutine; the drain loop clears it
    /// when it finishes.
    /// </summary>
    private bool isAdditionalHPAdded = false;
    [SerializeField]
    private float additionalHpDuration = 15.0f;

    /// <summary>
    /// Percentage added on top of each heal in ReceiveHeal.
    /// </summary>
    [SerializeField]
    private int bonusHeal;

    /// <summary>
    /// -1 means not read yet; the Hp and AdditionalHp getters load the owner's property on first
    /// use, and the property-change callback keeps the cache current afterwards.
    /// </summary>
    private int hp = -1;
    private int additionalHp = -1;

    /// <summary>
    /// Indexed by the attacking local character's ID, so only IDs 0 to 3 fit; holds the
    /// PhotonNetwork.time of that character's last hit on this one, and RPCAddAssistCount counts
    /// hits from the last 5 seconds.
    /// </summary>
    private double[] attackedTimesByLocalPlayers = new double[] { -1, -1, -1, -1 };

    public int MaxHP { get { return maxHP; } }
    public int MaxAdditionalHP { get { return maxAdditionalHP; } }
    public int Hp
    {
        get
        {
            if (hp == -1)
            {
                hp = photonView.owner.GetHP(characterState.characterID);
            }
            return hp;
        }
    }
    /// <summary>
    /// Fraction of maxHP left, e.g. 60 HP with maxHP 120 gives 0.5; reports 0 while disconnected.
    /// </summary>
    public float LeftHP
    {
        get
        {
            if (PhotonNetwork.connected)
            {
                return (float)Hp / maxHP;
            }
            return 0.0f;
        }
    }
    public int AdditionalHp
    {
        get
        {
            if (additionalHp == -1)
            {
                additionalHp = photonView.owner.GetAdditionalHP(characterState.characterID);
            }
            return additionalHp;
        }
    }
    /// <summary>
    /// Also the loop condition of TurnOffAdditionalHP, so a disconnect ends the drain.
    /// </summary>
    public float LeftAdditionalHP
    {
        get
        {
            if (PhotonNetwork.connected)
            {
                return (float)AdditionalHp / maxAdditionalHP;
            }
            return 0.0f;
        }
    }

    void Awake()
    {
        characterState = GetComponent<CharacterState>();
        characterAnimation = GetComponent<CharacterAnimation>();
        timeController = FindObjectOfType<TimeController>();
        teamController = FindObjectOfType<TeamController>();
        uiViewFloatingHUD = FindObjectOfType<UIViewFloatingHUD>();
        uiViewFeedHUD = FindObjectOfType<UIViewFeedHUD>();
    }

    void Start()
    {
        GameObject deadZoneOverride = GameObject.Find("DeadZoneOverride");
        if (deadZoneOverride != null)
        {
            deadZoneY = deadZoneOverride.transform.position.y;
        }
    }

    /// <summary>
    /// The dead zone is checked every frame while connected; CheckDeadZone itself acts only on the
    /// owner.
    /// </summary>
    void Update()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }

        CheckDeadZone();
    }

    void OnDestroy()
    {
        if (uiViewFloatingHUD != null)
        {
            uiViewFloatingHUD.RemoveHUDHealth(this);
            uiViewFloatingHUD.RemoveHUDAdditionalHealth(this);
        }
    }

    /// <summary>
    /// Registers both HP bars once the networked object exists; OnDestroy removes the same two
    /// bars.
    /// </summary>
    public override void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (uiViewFloatingHUD != null)
        {
            uiViewFloatingHUD.AddHUDHealth(this);
            uiViewFloatingHUD.AddHUDAdditionalHealth(this);
        }
    }

    public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
        Hashtable props = playerAndUpdatedProps[1] as Hashtable;
        if (player == null || props == null)
        {
            return;
        }

        if (photonView.owner == player)
        {
            // Compares against the cached value to play the hit reaction; if the cache was still
            // -1, any new HP is not less than it, so the first load never triggers "Hit".
            if (props.ContainsKey("hp" + characterState.characterID.ToString()))
            {
                int previousHp = hp;
                hp = photonView.owner.GetHP(characterState.characterID);

                if (hp < previousHp)
                {
                    characterAnimation.SetTrigger("Hit");
                }
            }
            if (props.ContainsKey("hp_additional" + characterState.characterID.ToString()))
            {
                additionalHp = photonView.owner.GetAdditionalHP(characterState.characterID);
            }
        }
    }

    /// <summary>
    /// Owner-only; the new values reach other clients through the property-change callback.
    /// </summary>
    public void Reset()
    {
        if (!photonView.isMine)
        {
            return;
        }

        photonView.owner.SetHP(characterState.characterID, maxHP);
        photonView.owner.SetAdditionalHP(characterState.characterID, 0);
    }

    /// <summary>
    /// maxHP changes on every client that calls this, but only the owner raises current HP; e.g.
    /// bonus 20 at 70 HP gives maxHP 120 and HP min(90, 120) = 90.
    /// </summary>
    public void ApplyBonusHP(int bonusAmount)
    {
        maxHP = 100 + bonusAmount;

        if (!photonView.isMine)
        {
            return;
        }

        photonView.owner.SetHP(characterState.characterID, Mathf.Min(photonView.owner.GetHP(characterState.characterID) + bonusAmount, maxHP));
    }

    public void ApplyBonusHeal(int bonusAmount)
    {
        bonusHeal = bonusAmount;
    }

    /// <summary>
    /// Lengthens the drain, which lowers the per-second loss in TurnOffAdditionalHP.
    /// </summary>
    public void ApplyBonuAdditionalHPTime(int bonusAmount)
    {
        additionalHpDuration += bonusAmount;
    }

    public void TurnOnShield()
    {
        // A repeat call while shielded is ignored, so the running timer is not extended.
        if (isShielded)
        {
            return;
        }

        isShielded = true;
        shieldVisual.gameObject.SetActive(true);

        StartCoroutine(TurnOffShieldAfter(shieldDuration));
    }

    IEnumerator TurnOffShieldAfter(float after)
    {
        yield return new WaitForSeconds(after);

        isShielded = false;
        shieldVisual.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills extra HP to the maximum and starts one drain coroutine; further calls do nothing until
    /// that drain ends.
    /// </summary>
    public void TurnOnAdditionalHP()
    {
        if (isAdditionalHPAdded)
        {
            return;
        }

        isAdditionalHPAdded = true;
        photonView.owner.SetAdditionalHP(characterState.characterID, maxAdditionalHP);

        StartCoroutine(TurnOffAdditionalHP());
    }

    IEnumerator TurnOffAdditionalHP()
    {
        while (LeftAdditionalHP > 0.0f)
        {
            yield return new WaitForSeconds(1.0f);

            // Loss per one-second tick; e.g. 1000 over 15 seconds is about 66.67, so 1000 becomes
            // 933 after the int cast truncates 933.33, then 866, and so on down to 0.
            float toReduce = (maxAdditionalHP / additionalHpDuration) * 1.0f;
            photonView.owner.SetAdditionalHP(characterState.characterID, (int)Mathf.Max(photonView.owner.GetAdditionalHP(characterState.characterID) - toReduce, 0.0f));
        }

        // When the extra HP is gone, a character still on a mech drops back to ALIVE.
        isAdditionalHPAdded = false;
        if (characterState.CurrentState == CharacterStateType.ON_MECH)
        {
            characterState.ChangeState(CharacterStateType.ALIVE);
        }
    }

    void CheckDeadZone()
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Fires every frame while below the line; RPCReduceHPByDeadZone ignores repeats once HP is
        // 0 or the state has changed.
        if (transform.position.y <= deadZoneY)
        {
            ReceiveAttackByDeadzone();
        }
    }

    public void ReceiveHeal(int healAmount)
    {
        // Integer percentage, e.g. 30 with bonusHeal 50 gives 30 + 1500 / 100 = 45, while 25 with
        // 10 gives 25 + 2 = 27 because the division truncates.
        int bonusHealAmount = healAmount + (healAmount * bonusHeal / 100);
        photonView.RPC("RPCAddHP", photonView.owner, bonusHealAmount);
    }

    public void ReceiveAttack(PhotonPlayer attackerPlayer, int attackerCharacterID, int damage, AttackMethod attackMethod, Vector3 knockbackVector)
    {
        // A character's own hits are ignored unless they are explosions, so self-damage only comes
        // from blasts.
        if (photonView.owner == attackerPlayer && characterState.characterID == attackerCharacterID && attackMethod != AttackMethod.EXPLOSION)
        {
            return;
        }

        // Whether the match timer is in fighting mode is read on the attacker's client and passed
        // on, so scoring follows that client's timer.
        bool isFighting = timeController.timerMode == TimeController.TimerModeType.FIGHTING; 
        if (PhotonNetwork.player == attackerPlayer)
        {
            // Only the attacker's client records the hit time, which is why assists are later
            // checked by every client against its own local characters.
            attackedTimesByLocalPlayers[attackerCharacterID] = PhotonNetwork.time;
        }

        photonView.RPC("RPCReduceHP", photonView.owner, attackerPlayer, attackerCharacterID, damage, attackMethod, isFighting);
        if (knockbackVector != Vector3.zero)
        {
            // Knockback goes as a separate RPC, only for a nonzero vector.
            photonView.RPC("RPCGetKnockback", photonView.owner, knockbackVector);
        }
    }

    public void ReceiveAttackByDeadzone()
    {
        bool isFighting = timeController.timerMode == TimeController.TimerModeType.FIGHTING;
        photonView.RPC("RPCReduceHPByDeadZone", photonView.owner, isFighting);
    }

    /// <summary>
    /// Sent only to the killer's client; ignores self-kills and kills of a teammate when teams are
    /// in use, otherwise adds one kill and 100 to the killer's score and team score.
    /// </summary>
    [PunRPC]
    void RPCAddKillCount(PhotonPlayer killerPlayer, int killerCharacterID)
    {
        CharacterState killerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(killerPlayer, killerCharacterID);
        CharacterState victimCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(photonView.owner, characterState.characterID);
        if (killerCharacter != null && killerCharacter != victimCharacter)
        {
            if (victimCharacter.GetComponent<CharacterTeam>().Team != CharacterTeamType.NONE && 
                victimCharacter.GetComponent<CharacterTeam>().Team == killerCharacter.GetComponent<CharacterTeam>().Team)
            {
                return;
            }
                

            CharacterScore characterScore = killerCharacter.GetComponent<CharacterScore>();
            characterScore.KillCount += 1;
            characterScore.Score += 100;
            teamController.IncrementScoreForMyTeam((int)killerCharacter.GetComponent<CharacterTeam>().Team, 100);
        }
    }

    /// <summary>
    /// Sent to all clients; each client loops over its own local characters 0 to 3 and credits
    /// those that hit the victim in the last 5 seconds, skipping the killer, the victim and the
    /// victim's teammates, with one assist and 25 points.
    /// </summary>
    [PunRPC]
    void RPCAddAssistCount(PhotonPlayer killerPlayer, int killerCharacterID)
    {
        CharacterState killerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(killerPlayer, killerCharacterID);
        CharacterState victimCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(photonView.owner, characterState.characterID);

        for (int i = 0; i < 4; i++)
        {
            CharacterState assistCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(PhotonNetwork.player, i);
            if (assistCharacter != null && 
                attackedTimesByLocalPlayers[i] != -1 &&
                PhotonNetwork.time - attackedTimesByLocalPlayers[i] < 5.0f && 
                killerCharacter != assistCharacter && 
                victimCharacter != assistCharacter) 
            {
                if (victimCharacter.GetComponent<CharacterTeam>().Team != CharacterTeamType.NONE &&
                    victimCharacter.GetComponent<CharacterTeam>().Team == assistCharacter.GetComponent<CharacterTeam>().Team)
                {
                    continue;
                }

                CharacterScore characterScore = assistCharacter.GetComponent<CharacterScore>();
                characterScore.AssistCount += 1;
                characterScore.Score += 25;
                teamController.IncrementScoreForMyTeam((int)assistCharacter.GetComponent<CharacterTeam>().Team, 25);
            }
        }
    }

    [PunRPC]
    void RPCUpdateKillFeed(PhotonPlayer killer, int killerCharacterID, PhotonPlayer victim, int victimCharacterID, AttackMethod attackMethod)
    {
        if (killer == null || victim == null)
        {
            return;
        }

        CharacterState killerCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(killer, killerCharacterID);
        CharacterTeamType killerTeam = killerCharacter.GetComponent<CharacterTeam>().Team;
        CharacterState victimCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(victim, victimCharacterID);
        CharacterTeamType victimTeam = victimCharacter.GetComponent<CharacterTeam>().Team;

        // Local character 0 is taken as this client's own character when highlighting feed entries
        // by person and team.
        CharacterState myCharacter = CharacterState.GetCharacterWithPlayerAndCharacterId(PhotonNetwork.player, 0);
        CharacterTeamType myTeam = myCharacter.GetComponent<CharacterTeam>().Team;

        string nameOfKiller = killerCharacter.GetComponent<CharacterName>().NickName;
        string nameOfVictim = victimCharacter.GetComponent<CharacterName>().NickName;

        uiViewFeedHUD.AddKillFeed(nameOfKiller, nameOfVictim, attackMethod, myCharacter == killerCharacter, myTeam != CharacterTeamType.NONE && myTeam == killerTeam, myCharacter == victimCharacter, myTeam != CharacterTeamType.NONE && myTeam == victimTeam);
        // Victim is checked first, so a self-kill by local character 0 shows the "killed by"
        // announcement.
        if (victim == PhotonNetwork.player && victimCharacterID == 0)
        {
            uiViewFeedHUD.AddAnnounce(nameOfKiller, true);
        }
        else if (killer == PhotonNetwork.player && killerCharacterID == 0)
        {
            uiViewFeedHUD.AddAnnounce(nameOfVictim, false);
        }
    }

    [PunRPC]
    void RPCGetKnockback(Vector3 knockbackVector)
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Knockback is applied only on the owner, to a living character on foot.
        if (photonView.owner.GetHP(characterState.characterID) <= 0 || characterState.CurrentState != CharacterStateType.ALIVE) 
        {
            return;
        }

        CharacterMovement characterMovement = GetComponent<CharacterMovement>();
        if (characterMovement != null)
        {
            characterMovement.TryGetForce(transform.position, knockbackVector);
        }
    }

    [PunRPC]
    void RPCAddHP(int healAmount)
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Heals are dropped unless the character is ALIVE, and the result is capped at maxHP.
        if (characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }
        
        photonView.owner.SetHP(characterState.characterID, Mathf.Min(maxHP, photonView.owner.GetHP(characterState.characterID) + healAmount));
    }

    [PunRPC]
    void RPCReduceHP(PhotonPlayer attackerPlayer, int attackerCharacterID, int damage, AttackMethod attackMethod, bool isFighting)
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Damage is ignored once dead, outside the ALIVE state, or while the shield is up.
        if (photonView.owner.GetHP(characterState.characterID) <= 0 || characterState.CurrentState != CharacterStateType.ALIVE)
        {
            return;
        }

        if (isShielded)
        {
            return;
        }

        // Clamped at zero, e.g. 30 HP taking 50 damage becomes 0, which triggers the death branch
        // below.
        photonView.owner.SetHP(characterState.characterID, Mathf.Max(photonView.owner.GetHP(characterState.characterID) - damage, 0));

        if (photonView.owner.GetHP(characterState.characterID) <= 0)
        {
            if (isFighting)
            {
                CharacterState.GetCharacterWithPlayerAndCharacterId(photonView.owner, characterState.characterID).GetComponent<CharacterScore>().DieCount += 1;
            }

            // With a known attacker the kill goes to that attacker; without one the victim is sent
            // as its own killer, so RPCAddKillCount is skipped and the assist search excludes only
            // the victim.
            if (attackerPlayer != null)
            {
                if (isFighting)
                {
                    photonView.RPC("RPCAddKillCount", attackerPlayer, attackerPlayer, attackerCharacterID);
                    photonView.RPC("RPCAddAssistCount", PhotonTargets.All, attackerPlayer, attackerCharacterID);
                }
                
                photonView.RPC("RPCUpdateKillFeed", PhotonTargets.All, attackerPlayer, attackerCharacterID, photonView.owner, characterState.characterID, attackMethod);
            }
            else
            {
                if (isFighting)
                {
                    photonView.RPC("RPCAddAssistCount", PhotonTargets.All, photonView.owner, characterState.characterID);
                }
                
                photonView.RPC("RPCUpdateKillFeed", PhotonTargets.All, photonView.owner, characterState.characterID, photonView.owner, characterState.characterID, attackMethod);
            }

            // State changes only after the death RPCs have been queued.
            characterState.ChangeState(CharacterStateType.DYING);
        }
    }

    [PunRPC]
    void RPCReduceHPByDeadZone(bool isFighting)
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Unlike normal damage, the dead zone also kills characters on a mech, and it clears both
        // HP and extra HP.
        if (photonView.owner.GetHP(characterState.characterID) <= 0 || (characterState.CurrentState != CharacterStateType.ALIVE && characterState.CurrentState != CharacterStateType.ON_MECH))
        {
            return;
        }

        photonView.owner.SetHP(characterState.characterID, 0);
        photonView.owner.SetAdditionalHP(characterState.characterID, 0);

        if (isFighting)
        {
            CharacterState.GetCharacterWithPlayerAndCharacterId(photonView.owner, characterState.characterID).GetComponent<CharacterScore>().DieCount += 1;
        }
        // A fall is reported as the victim killing itself, with AttackMethod.FALL.
        photonView.RPC("RPCUpdateKillFeed", PhotonTargets.All, photonView.owner, characterState.characterID, photonView.owner, characterState.characterID, AttackMethod.FALL);
        if (isFighting)
        {
            photonView.RPC("RPCAddAssistCount", PhotonTargets.All, photonView.owner, characterState.characterID);
        }

        characterState.ChangeState(CharacterStateType.DYING);
    }
}
