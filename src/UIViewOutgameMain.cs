/*
 * Fills the out-of-game main screen from ServerNetworkManager's player data: the top bar with
 * name, level, experience and currencies, the selected hero's card with its buttons, and the
 * inventory alert. Start hooks Refresh to the manager's refreshPlayerInfo event and OnDestroy
 * unhooks it, so the screen is redrawn each time the event fires. The button handlers start a
 * match or open the news link.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;
using System.Collections.Generic;

public class UIViewOutgameMain : MonoBehaviour
{
	[SerializeField] Image socialImage;

	[SerializeField] Text coinText;
	[SerializeField] Text boxText;

	[SerializeField] Text nickNameText;
	[SerializeField] Text levelText;
	[SerializeField] Slider expSlider;
	[SerializeField] Text expText;

	[SerializeField] Transform freeCoinButton;
	[SerializeField] Transform couponButton;
	[SerializeField] Transform newsButton;
	[SerializeField] RawImage newsImage;

	[SerializeField] SkinApplier skinApplier;
	[SerializeField] Text characterNameText;
	[SerializeField] Text characterDescText;
	[SerializeField] Text characterRankText;
	[SerializeField] Image infoPlate;
	[SerializeField] List<Sprite> backPlateSprites;

	[SerializeField] Transform alertForInventory;
	[SerializeField] UIPopupStart uiPopupStart;

	void Start()
	{
		// Refresh is not called here, so the screen keeps its scene layout until the event first
		// fires.
		ServerNetworkManager.Instance.refreshPlayerInfo += Refresh;
	}

	void OnDestroy()
	{
		// The null check skips unhooking when the manager instance no longer exists.
		if(ServerNetworkManager.Instance != null) ServerNetworkManager.Instance.refreshPlayerInfo -= Refresh;
	}

	public void Refresh()
	{
		RefreshTopbar();
		RefreshCharacterInfo();
		RefreshBottombar();
	}

	void RefreshTopbar()
	{
		this.nickNameText.text = ServerNetworkManager.Instance.NickNameWithoutTail;
		this.levelText.text = ServerNetworkManager.Instance.Level.ToString();

		int max = ServerNetworkManager.Instance.MaxExp;
		int value = ServerNetworkManager.Instance.Exp;

		// A MaxExp of 0 (e.g. at the max level) shows a full bar.
		this.expSlider.value = max > 0 ? Mathf.Clamp01((float)value / (float)max) : 1f;
		// Below MaxLevel the text shows value over max, for example (150/600); at or above
		// MaxLevel it shows Max.
		if(ServerNetworkManager.Instance.Level < ServerNetworkManager.Instance.MaxLevel)
			this.expText.text = string.Format("({0}/{1})", value, max);
		else
			this.expText.text = "Max";

		// This format groups thousands and drops empty decimals: 12345 prints as 12,345 and 0
		// prints as 0.
		this.boxText.text = string.Format("{0:#,###0.#}", ServerNetworkManager.Instance.Box);
		this.coinText.text = string.Format("{0:#,###0.#}", ServerNetworkManager.Instance.Coin);
	}


	public void RefreshCharacterInfo()
	{
		string skinName = string.Empty;
		// A skinID of 0 leaves the current skin in place; any other value is padded to three
		// digits, so 7 becomes skin_007_01.
		if(ServerNetworkManager.Instance.SelectedHero.skinID != 0)
			skinName = "skin_" + ServerNetworkManager.Instance.SelectedHero.skinID.ToString("D3") + "_01";

		if(skinName != string.Empty)
			this.skinApplier.ApplySkin(skinName);

		this.characterNameText.text = LanguageManager.Instance.GetTextValue("Hero." + ServerNetworkManager.Instance.SelectedHero.heroID);
		string bonus = string.Empty;
		// Adds one line per bonus, each from its localized template filled with the bonus value.
		foreach(KeyValuePair<string, int> p in ServerNetworkManager.Instance.SelectedHero.bonusList)
		{
			bonus += "◎ " + string.Format(LanguageManager.Instance.GetTextValue("Bonus." + p.Key), p.Value) + "\n";
		}
		this.characterDescText.text = bonus;

		// The plate grows 40 units per bonus line from a base of 240, so three bonuses give 360;
		// the width is unchanged.
		this.infoPlate.rectTransform.sizeDelta = new Vector2(this.infoPlate.rectTransform.sizeDelta.x,
			240.0f + 40 * ServerNetworkManager.Instance.SelectedHero.bonusList.Count);

		// The rank picks sprite index 0 to 3, so backPlateSprites needs four entries. An unknown
		// rank leaves the previous sprite and rank text.
		switch(ServerNetworkManager.Instance.SelectedHero.rank)
		{
			case "hero_normal":
				this.infoPlate.sprite = this.backPlateSprites[0];
				this.characterRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_normal");
				break;
			case "hero_rare":
				this.infoPlate.sprite = this.backPlateSprites[1];
				this.characterRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_rare");
				break;
			case "hero_heroic":
				this.infoPlate.sprite = this.backPlateSprites[2];
				this.characterRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_heroic");
				break;
			case "hero_legendary":
				this.infoPlate.sprite = this.backPlateSprites[3];
				this.characterRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_legendary");
				break;
		}


		// The coupon button is always hidden; on iPhone the free-coin button is moved to its
		// position.
		this.couponButton.gameObject.SetActive(false);
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			this.freeCoinButton.position = this.couponButton.position;
		}

		// The free-coin button is shown only while AdTicket is nonzero.
		if(ServerNetworkManager.Instance.AdTicket != 0)
			this.freeCoinButton.gameObject.SetActive(true);
		else
			this.freeCoinButton.gameObject.SetActive(false);


		// News appears only when a news version exists, the scene-change count is a multiple of 10
		// (0, 10, 20 and so on), and this version's link has not been clicked before; otherwise
		// the button is hidden.
		if(ServerNetworkManager.Instance.NewsVersion != -1 && 
			SceneChangeManager.Instance.NumberOfSceneChanges % 10 == 0 &&
			PlayerPrefs.HasKey("is_news_link_clicked_" + ServerNetworkManager.Instance.NewsVersion) == false)
		{
			this.newsImage.texture = ServerNetworkManager.Instance.NewsTexture;
		}
		else
		{
			this.newsButton.gameObject.SetActive(false);
		}
	}

	void RefreshBottombar()
	{
		bool isThereNewItem = false;

		// Any unopened box, or any hero flagged as new, turns on the inventory alert.
		if(ServerNetworkManager.Instance.Box > 0)
			isThereNewItem = true;

		foreach(HeroModel hero in ServerNetworkManager.Instance.HeroList)
		{
			if(hero.isNew)
				isThereNewItem = true;
		}

		this.alertForInventory.gameObject.SetActive(isThereNewItem);
	}


	public void OnFreeCoinButton()
	{
	}
		
	public void OnBattleButton()
	{
		// In review mode the popup is skipped and OutgameController starts the match directly.
		if(ServerNetworkManager.Instance.IsInReview)
			FindObjectOfType<OutgameController>().StartIngame(null, true, GameplayModeType.UNSET);
		else
			this.uiPopupStart.Open();
	}


	public void OnNewsLinkButton()
	{
		Application.OpenURL(ServerNetworkManager.Instance.NewsLink);
		this.newsButton.gameObject.SetActive(false);
		// Records the click for this news version, so RefreshCharacterInfo stops offering the same
		// news.
		PlayerPrefs.SetInt("is_news_link_clicked_" + ServerNetworkManager.Instance.NewsVersion, 1);
	}


	void HideLoading()
	{
		UIManager.Instance.HideCanvas ("Loading Canvas");
	}
}
