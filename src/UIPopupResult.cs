/*
 * Shows the end-of-match summary. OpenWithValues fills one KDA row per battle result, the rating
 * and ordinal rank, the level, EXP progress and rewards, and opens the level-up popup when the
 * level changed. Plain Open only logs a warning and shows nothing. Close refreshes the out-game
 * main view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupResult : UIPopup
{
	#region member var

    [SerializeField] List<ListItemKDA> kdaList;
    [SerializeField] UIPopupLevelup levelupPopup;
    [SerializeField] Text currentLevelText;
    [SerializeField] Text nextLevelText;
    [SerializeField] Text leftEXPText;
    [SerializeField] Slider expSlider;
    [SerializeField] Text rewardXPDesc;
    [SerializeField] Text rewardXPText;
    [SerializeField] Text rewardCoinDesc;
    [SerializeField] Text rewardCoinText;
    [SerializeField] Text ThumbnailDescText;
    [SerializeField] Text ThumbnailRatingText;
    [SerializeField] Text ThumbnailRankText;

    private int recentCoin;

	#endregion

	#region public method

	public UIPopupResult()
	{

	}

    public override void Open()
    {
        Debug.LogWarning("UIPopupResult shouldn't be open without parameters");
    }

    public void OpenWithValues(
        List<BattleResult> battleResult,
        int previousLevel,
        int currentLevel,
        int nextLevel,
        bool isMaxLevel,
        int requiredEXP,
        int currentEXP,
        int rewardCoin,
        int rewardXP,
        int currentElo,
        int currentRank)
    {
        base.Open();

        int i = 0;
        // Rows are filled in order from index 0, so battleResult must not hold more entries than
        // kdaList, and rows beyond it keep their old content. The last argument is true for
        // players not on the player's side.
        foreach (BattleResult result in battleResult)
        {
            kdaList[i].UpdateEntity(result.playerName, result.score, result.kills, result.deaths, result.assists, result.isMine, !result.isAlly);
            i++;
        }
        
        ThumbnailDescText.text = LanguageManager.Instance.GetTextValue("UI.Result.Rating");
        ThumbnailRatingText.text = currentElo.ToString();
        // E.g. rank 1234 becomes "1,234" plus "th", with the separator set by the current culture,
        // and that string fills the localized rank template.
        ThumbnailRankText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Result.Rank"), (string.Format("{0:#,###0.#}", currentRank) + GetOrdinalSuffix(currentRank)));

        currentLevelText.text = currentLevel.ToString();
        nextLevelText.text = nextLevel.ToString();

        // Clamped to 0..1; e.g. 150 of 200 EXP gives 0.75, and 0 required EXP a full bar.
        expSlider.value = requiredEXP > 0 ? Mathf.Clamp01((float)currentEXP / (float)requiredEXP) : 1f;

        if (!isMaxLevel)
        {
            // Shows the EXP still needed; e.g. 200 required and 150 current gives 50.
            leftEXPText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Result.XpLeft"), requiredEXP - currentEXP);
        }
        else
        {
            leftEXPText.text = LanguageManager.Instance.GetTextValue("UI.Result.MaxLevel");
        }

        rewardXPDesc.text = LanguageManager.Instance.GetTextValue("UI.Result.Xp");
        rewardXPText.text = rewardXP.ToString() + "xp";

        rewardCoinDesc.text = LanguageManager.Instance.GetTextValue("UI.Result.Coin");
        rewardCoinText.text = rewardCoin.ToString() + " coins";

        // Kept so OnSuccessfullyAdded can show the doubled reward; e.g. 30 becomes "60 coins".
        recentCoin = rewardCoin;

        if (previousLevel != currentLevel)
        {
            // Passes the new level and 1, so a jump of several levels still opens the popup once.
            levelupPopup.OpenWithValues(currentLevel, 1);
        }
    }

    public override void Close()
    {
        base.Close();

        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

    public void OnRewardVideoButton()
    {
    }

    private void OnSuccessfullyAdded()
    {
        rewardCoinText.text = (recentCoin * 2).ToString() + " coins";
    }

    /// <summary>
    /// Checks the endings 11, 12 and 13 before the single-digit endings, so 112 gives th, 21 gives
    /// st, 3 gives rd and 0 gives th.
    /// </summary>
    private string GetOrdinalSuffix(int num)
    {
        if (num.ToString().EndsWith("11")) return "th";
        if (num.ToString().EndsWith("12")) return "th";
        if (num.ToString().EndsWith("13")) return "th";
        if (num.ToString().EndsWith("1")) return "st";
        if (num.ToString().EndsWith("2")) return "nd";
        if (num.ToString().EndsWith("3")) return "rd";

        return "th";
    }

	#endregion
}
