/*
 * Joins a friend battle by nickname and number. Open prefills both fields from the last values
 * saved in PlayerPrefs. OnJoinButton validates them, saves them and starts the game with the two
 * joined into one key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupFriendJoin : UIPopup
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private InputField nicknameField;

    [SerializeField]
    private InputField numberField;

    // PUBLIC METHOD

    public override void Open()
    {
        base.Open();

        string recentNickname = string.Empty;

        if (PlayerPrefs.HasKey("friend_battle_previous_nickname"))
        {
            recentNickname = PlayerPrefs.GetString("friend_battle_previous_nickname");
        }

        // This default is used until a join succeeds once.
        string recentNumber = "0000";

        if (PlayerPrefs.HasKey("friend_battle_previous_number"))
        {
            recentNumber = PlayerPrefs.GetString("friend_battle_previous_number");
        }

        nicknameField.text = recentNickname;
        numberField.text = recentNumber;
    }

    public void OnJoinButton()
    {
        bool hasWrongCharacter = false;

        foreach (char c in nicknameField.text)
        {
            // Only letters, digits and whitespace pass; the loop keeps scanning after a failure,
            // but the result is the same.
            if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c))
            {
                hasWrongCharacter = true;
            }
        }

        // Only the length is checked here, so any four characters pass, digits or not.
        if (numberField.text.Length < 4)
        {
            hasWrongCharacter = true;
        }

        if (nicknameField.text.Length < 2)
        {
            hasWrongCharacter = true;
        }

        if (nicknameField.text == string.Empty)
        {
            hasWrongCharacter = true;
        }

        if (hasWrongCharacter)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Join.Invalid");
        }
        else
        {
            // Saved before starting, so they prefill the next Open even if the join later fails.
            PlayerPrefs.SetString("friend_battle_previous_nickname", nicknameField.text);
            PlayerPrefs.SetString("friend_battle_previous_number", numberField.text);

            // Nickname ab with number 1234 becomes ab#1234.
            FindObjectOfType<OutgameController>().StartIngame(nicknameField.text + "#" + numberField.text, true, GameplayModeType.UNSET);

            // Inform!
            RenvevoStatisticsUtil.Instance.PostAction(RenvevoStatisticsAction.cw_combat, RenvevoStatisticsDataType.JoinToRoom.ToString());
        }
    }
}
