using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries the player's match data between scenes: what the character spawns with (the selected
/// hero's skin and bonuses) and the last battle's result, which the lobby reports after a match.
/// It keeps the whole Managers root across scene loads.
/// </summary>
public class PlayerInfoManager : MonoBehaviour
{
    private static PlayerInfoManager instance = null;
    public static PlayerInfoManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PlayerInfoManager)) as PlayerInfoManager;
            }

            return instance;
        }
    }

    #region Last Battle

    /// <summary>
    /// The scoreboard rows of the last match, or null when there is no result to report.
    /// A property, so it is never filled in as a serialized list.
    /// </summary>
    public List<BattleResult> lastBattleResult { get; set; }

    public GameplayModeType lastBattleGameplayMode = GameplayModeType.UNSET;

    /// <summary>
    /// Seconds the last match ran.
    /// </summary>
    public float lastBattleTime = 0f;

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        // The managers live on one root, which must survive the change to Ingame and back.
        DontDestroyOnLoad(transform.root.gameObject);
    }

    #endregion

    #region Character

    /// <summary>
    /// The skin part of the character's instantiation data: {"skinName": "skin_007_01"} for skin 7,
    /// the name the lobby shows.
    /// </summary>
    public Dictionary<string, string> GetPhotonCharacterSkin()
    {
        Dictionary<string, string> skin = new Dictionary<string, string>();
        skin.Add("skinName", "skin_" + ServerNetworkManager.Instance.SelectedHero.skinID.ToString("D3") + "_01");
        return skin;
    }

    /// <summary>
    /// The stat part of the character's instantiation data: a copy of the selected hero's bonuses.
    /// </summary>
    public Dictionary<string, int> GetPhotonCharacterStat()
    {
        return new Dictionary<string, int>(ServerNetworkManager.Instance.SelectedHero.bonusList);
    }

    #endregion
}
