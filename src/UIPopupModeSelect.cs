/*
 * Lets the player pick team or free-for-all deathmatch and starts the in-game flow with that mode.
 * OpenWithValues must run first: it opens the popup, sets both localized labels and stores the
 * private flag. Each mode button reads that flag. Private starts with the player's own nickname
 * and false, public with null and true. Each button then posts a cw_combat statistics action whose
 * data type names the mode and whether a room was created or a battle joined.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupModeSelect : UIPopup
{
	#region member var

    [SerializeField] private Text teamDeathmatchText;
    [SerializeField] private Text f4aDeathmatchText;
    /// <summary>
    /// Stays false until OpenWithValues sets it, so the buttons take the public branch before then.
    /// </summary>
    bool isPrivate = false;

	#endregion

	#region public method

	public UIPopupModeSelect()
	{

	}

    public void OpenWithValues(bool isPrivate)
    {
        base.Open();
        teamDeathmatchText.text = LanguageManager.Instance.GetTextValue("UI.Mode.Team");
        f4aDeathmatchText.text = LanguageManager.Instance.GetTextValue("UI.Mode.F4A");
        this.isPrivate = isPrivate;
    }

    public void OnTeamDeathmatchButton()
    {
        string dataTypeString = string.Empty;
        if (isPrivate)
        {
            FindObjectOfType<OutgameController>().StartIngame(ServerNetworkManager.Instance.NickName, false, GameplayModeType.TEAM_DEATHMATCH);
            dataTypeString = RenvevoStatisticsDataType.CreateTeamRoom.ToString();
        }
        else
        {
            FindObjectOfType<OutgameController>().StartIngame(null, true, GameplayModeType.TEAM_DEATHMATCH);
            dataTypeString = RenvevoStatisticsDataType.JoinTeamBattle.ToString();
        }
        RenvevoStatisticsUtil.Instance.PostAction(RenvevoStatisticsAction.cw_combat, dataTypeString);
    }

    public void OnF4ADeathmatchButton()
    {
        string dataTypeString = string.Empty;
        if (isPrivate)
        {
            FindObjectOfType<OutgameController>().StartIngame(ServerNetworkManager.Instance.NickName, false, GameplayModeType.F4A_DEATHMATCH);
            dataTypeString = RenvevoStatisticsDataType.CreateRumbleRoom.ToString();
        }
        else
        {
            FindObjectOfType<OutgameController>().StartIngame(null, true, GameplayModeType.F4A_DEATHMATCH);
            dataTypeString = RenvevoStatisticsDataType.JoinRumbleBattle.ToString();
        }
        RenvevoStatisticsUtil.Instance.PostAction(RenvevoStatisticsAction.cw_combat, dataTypeString);
    }

	#endregion
}
