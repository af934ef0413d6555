/*
 * Drives the out-of-game lobby: on start it logs in, obtains an auth key and enters the lobby,
 * then opens popups for the nickname, the last battle's result, the weekly reward and news. Login,
 * authentication and every server action follow one pattern: show the "Loading Canvas", call a
 * manager with success and failure callbacks, and hide the canvas inside each callback. One-time
 * prompts (review, season alert, news, saved hero, device uuid) are remembered through PlayerPrefs
 * keys. Battle results arrive through PlayerInfoManager.lastBattleResult, which is reported once
 * and then cleared. Purchases branch by platform between store SDKs and a direct server coin
 * request.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LitJson;

public class OutgameController : MonoBehaviour
{
	[SerializeField] private UIPopupResult uiPopupResult;
	[SerializeField] private UIPopupSelectAuthMethod uiAuthMethodSelect;
	[SerializeField] private UIPopupBoxOpen uiPopupBoxOpen;
	[SerializeField] private UIPopupNickname uiPopupNickname;
	[SerializeField] private UIPopupNews uiPopupNews;
	[SerializeField] private UIPopupWeeklyReward uiPopupWeeklyReward;

	/// <summary>
	/// Checked by the ESC handler; nothing in this class sets it to true.
	/// </summary>
	private bool isClosing = false;
	private bool isAdShown = false;
	/// <summary>
	/// Invoked once and then cleared in OnReceiveDoubleReward; it is never assigned in this class,
	/// so it stays null unless set elsewhere.
	/// </summary>
	private System.Action recentActionForSuccessfulAdd = null;
	
	private void Start()
	{
		OutLog.LogNormal("====>>OutgameController Start:"+ServerNetworkManager.Instance.IsLoggedIn);
		// The login chain runs only when the server manager already reports a login; otherwise
		// ReadyToLogin must be called from outside.
		if (ServerNetworkManager.Instance.IsLoggedIn)
		{
			this.ReadyToLogin();
		}
	}
	public void ReadyToLogin()
	{
        // Returns before any login work when the platform can check integrity and reports the
        // build as not genuine, so no loading canvas is shown.
        if (Application.genuineCheckAvailable && !Application.genuine) {
			return;
		}

        SoundManager.Instance.PlayBGMforMain();
		LogIn();
	}
	private void Update()
	{
		// ESC 키 종료
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The quit prompt appears only when no loading or fade overlay is up and no UIPopup
			// exists in the scene, so ESC never stacks a prompt over another dialog.
			if (!isClosing && !UIManager.Instance.IsCanvasShowing("Loading Canvas") && !UIManager.Instance.IsCanvasShowing("Fade Canvas") && GameObject.FindObjectsOfType<UIPopup>().Count() == 0)
			{
                UIManager.Instance.ShowAlertLocalized("UI.Message.quit_check", OnQuit, () => { });
			}
		}
	}

	//게임 시작
	public void StartIngame(string roomName = null, bool isJoinMode = true,GameplayModeType gameplayMode = GameplayModeType.UNSET)
	{
		// These must be set before the scene load, because the in-game scene reads the room, join
		// mode and gameplay mode from the realtime manager.
		RealtimeNetworkManager.Instance.CurrentRoomName = roomName;
		RealtimeNetworkManager.Instance.JoinMode = isJoinMode;
		RealtimeNetworkManager.Instance.GameplayMode = gameplayMode;

		GameObject.FindObjectOfType<UIViewFadeHUD>().FadeOut();
		StartCoroutine(StartIngameAfter());
	}

    //将进入游戏的一些动作延时播放
	private IEnumerator StartIngameAfter()
	{
		// The 0.75 second wait lets the fade-out play before the scene changes.
		yield return new WaitForSeconds(0.75f);

		SceneChangeManager.Instance.LoadInGame();
	}

	private void OnQuit()
	{
		Debug.Log("City Watch: Goodbye!");
		Application.Quit();
	}
	private void OnApplicationPause(bool pauseStatus)
	{
		// Refreshes only on resume (pauseStatus false) and only while logged in; the same overlay
		// and popup checks as ESC keep the refresh from interrupting an open dialog.
		if (!pauseStatus && ServerNetworkManager.Instance.IsLoggedIn)
		{
			if (!UIManager.Instance.IsCanvasShowing("Loading Canvas") && !UIManager.Instance.IsCanvasShowing("Fade Canvas") && GameObject.FindObjectsOfType<UIPopup>().Count() == 0)
			{
				RefreshForApplicationRefocused();
			}
		}

		// Logout is posted on pause for iOS and on quit for Android, so each platform reports it
		// once through a different hook.
		if(pauseStatus&&(Application.platform ==  RuntimePlatform.IPhonePlayer))
		{
			RenvevoStatisticsUtil.Instance.PostAction (RenvevoStatisticsAction.cw_logout,string.Empty);
		}
	}
	private void OnApplicationQuit()
	{
			if(Application.platform ==  RuntimePlatform.Android)
			{
				RenvevoStatisticsUtil.Instance.PostAction (RenvevoStatisticsAction.cw_logout,string.Empty);
			}
	}

    //加载已经选择的英雄
	private void LoadSelectedHero()
	{
		HeroModel previousSelected = null;
		// Priority: the hero id saved by SelectHero, then a default hero when the profile has no
		// avatars, otherwise the first avatar. The saved id must exist in HeroList, because First
		// throws when nothing matches.
		if (PlayerPrefs.HasKey("hero_selected_hero"))
		{
			string heroId = PlayerPrefs.GetString("hero_selected_hero");
			previousSelected = ServerNetworkManager.Instance.HeroList.First(n => n.heroID == heroId);
		}
		else if (ServerNetworkManager.Instance.PlayerProfileInfo == null || ServerNetworkManager.Instance.PlayerProfileInfo.avatars == null
			 || ServerNetworkManager.Instance.PlayerProfileInfo.avatars.Count <= 0)
		{
			previousSelected = ServerNetworkManager.Instance.HeroList.First(n => n.heroID == "hero_001_soldier");
		}else{
            previousSelected = ServerNetworkManager.Instance.PlayerProfileInfo.avatars[0];
		}

        //显示最近使用的英雄
		SelectHero(previousSelected, () =>
		{
			GameObject.FindObjectOfType<UIViewOutgameMain>().Refresh();
		});
	}

    //选择英雄
	public void SelectHero(HeroModel selectedHero, System.Action onSuccess = null)
	{
		Debug.Log("OutgameController.SelectHero: " + selectedHero.heroID + "/" + ServerNetworkManager.Instance.SelectedHero.heroID);
		// Compared by reference; an already selected hero skips the server call and runs onSuccess
		// at once.
		if (ServerNetworkManager.Instance.SelectedHero == selectedHero)
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
			return;
		}

		UIManager.Instance.ShowCanvas("Loading Canvas");
		WebRequestManager.Instance.RequestSelectHero(selectedHero.heroID, () =>
		{
			HideLoading();
			// The selection is stored locally and in PlayerPrefs only after the server accepts it,
			// so LoadSelectedHero restores it next time.
			ServerNetworkManager.Instance.SelectedHero = selectedHero;
			PlayerPrefs.SetString("hero_selected_hero", selectedHero.heroID);
			if (onSuccess != null)
			{
				onSuccess();
			}
		}, () => 
		{
			HideLoading();
			UIManager.Instance.ShowAlert("Selected Hero Failed");
		});
	}

    //评分功能
	public void CheckReviews()
	{
		int playCount = 0;
		if (PlayerPrefs.HasKey("stat_play_count"))
		{
			playCount = PlayerPrefs.GetInt("stat_play_count");
		}
		// The counter goes up before the check, so the first finished game counts as 1; the prompt
		// appears after the 3rd, 7th and 15th games.
		PlayerPrefs.SetInt("stat_play_count", ++playCount);
		Debug.Log("OutgameController.Playcount: " + playCount);

		// 최초 2판 이상 해야 리뷰하게 시킨다.
		if (playCount == 3 || playCount == 7 || playCount == 15)
		{

			if (!PlayerPrefs.HasKey("is_reviewed_market"))
			{
				UIManager.Instance.ShowAlertLocalized("UI.Message.review_market", () =>
				{
					if (Application.platform == RuntimePlatform.Android)
					{
						GameObject.FindObjectOfType<PageOpen>().OpenAndroid ();
					}
					else if (Application.platform == RuntimePlatform.IPhonePlayer)
					{
						GameObject.FindObjectOfType<PageOpen>().OpeniOSReview();
					}
					// Set only when the player accepts, so a declined prompt shows again at the
					// next threshold; once set, no later threshold prompts.
					PlayerPrefs.SetInt("is_reviewed_market", 1);
				}, () => { });
			}
		}
	}


	/**
	 * RetrieveAuthkey 호출 전에 PlatformManager 상태에 따라 로그인을 시도합니다.
	 **/
    //请求获取验证信息
	public void RetrieveAuthKey()
	{
		// The mode is set to PLATFORM_DEFAULT just before the check, so the selection popup branch
		// is not taken from this method.
		OptionManager.Instance.LoginMode = OptionManager.LoginModeType.PLATFORM_DEFAULT;

        if(OptionManager.Instance.LoginMode == OptionManager.LoginModeType.PLATFORM_DEFAULT)
		{
			OnRetrieveAuthkey();
			
		}
		else
		{
			uiAuthMethodSelect.Open();
		}
	}

	//인증키를 구하고 그 결과에 따라 처리합니다.
    //请求成功和失败的回调弹窗
	private void OnRetrieveAuthkey()
	{
		string uuid = PlayerPrefs.GetString("uuid", string.Empty);
		// A stored uuid marks a returning player; an empty or missing one starts registration with
		// device info.
		bool isFirstTime = string.IsNullOrEmpty(uuid);	
		
		if (!isFirstTime)
		{
			ServerNetworkManager.Instance.AuthKey = uuid;
		}
		Debug.Log("OutgameController.OnRetrieveAuthkey: " + ServerNetworkManager.Instance.AuthKey);

        //获取设备信息和key
		if (isFirstTime)
		{
			PlayerDeviceInfo deviceInfo = DeviceInfoManager.GetDeviceInfo();
			ServerNetworkManager.Instance.AuthKey = deviceInfo.uuid;
			// The uuid is written to PlayerPrefs only in OnRequestAsNewPlayer, so a failed
			// registration leaves isFirstTime true and the next attempt registers again.
			WebRequestManager.Instance.RequestAsNewPlayer(deviceInfo, OnRequestAsNewPlayer, OnRequestPlayerInfoFailure);
		}
		else
		{
            //获取用户的信息成功和失败的回调
			WebRequestManager.Instance.RequestAsCommonPlayer(OnRequestAsCommonPlayer, OnRequestPlayerInfoFailure);
		}
	}
	private void OnRequestAsNewPlayer(PlayerProfileInfo _info)
	{
		PlayerPrefs.SetString("uuid", ServerNetworkManager.Instance.AuthKey);
		EnterGame();
	}
	private void OnRequestAsCommonPlayer(PlayerProfileInfo _info)
	{
		EnterGame();
	}

    //进入游戏成功
	private void EnterGame()
	{
		RenvevoStatisticsUtil.Instance.PostAction (RenvevoStatisticsAction.cw_login,string.Empty);

		//隐藏加载信息
		HideLoading();

		// With an empty nickname the nickname popup opens over the lobby; this happens on every
		// entry until a nickname exists.
		if ((SceneChangeManager.Instance.NumberOfSceneChanges != 0) && (ServerNetworkManager.Instance.NickNameWithoutTail == string.Empty))
		{
		}

        if (ServerNetworkManager.Instance.NickNameWithoutTail == string.Empty)
		{
			uiPopupNickname.Open();

		}



        GameObject.FindObjectOfType<UIViewFadeHUD>().FadeIn();

        // A non-null result means a battle just ended; ReportGameResult sends it, and
        // OnReportGameResultComplete clears it so it is reported only once.
        if (PlayerInfoManager.Instance.lastBattleResult != null)
		{
			ReportGameResult();
			CheckReviews();
		}

		// A disconnect reason left by the realtime layer is shown once, then cleared so later
		// entries do not repeat it.
		if (RealtimeNetworkManager.Instance.RecentDisconnectReason != null && RealtimeNetworkManager.Instance.RecentDisconnectReason != string.Empty)
		{
			UIManager.Instance.ShowAlert(RealtimeNetworkManager.Instance.RecentDisconnectReason);
			RealtimeNetworkManager.Instance.RecentDisconnectReason = string.Empty;
		}
		LoadSelectedHero();

		// ElO 버전이랑 내 버전이랑 비교 체크
		if (!PlayerPrefs.HasKey("is_alert_shwon_for_season_" + ServerNetworkManager.Instance.EloVersion))
		{
			UIManager.Instance.ShowCanvas("Loading Canvas");
			ServerNetworkManager.Instance.GetLastWeekReward((bool didReceive, int receiveBox, int lastElo) =>
			{
				HideLoading();
				if (didReceive)
				{

					uiPopupWeeklyReward.Open();
					uiPopupWeeklyReward.Refresh(lastElo, receiveBox);

				}
				else
                {
					UIManager.Instance.ShowAlertLocalized("UI.Message.last_week_participation");
				}

				// Formats the season refresh time as year-month-day and puts it into the localized
				// new season message.
				string theDate = string.Format("{0:yyyy-MM-dd}", ServerNetworkManager.Instance.EloRefreshTime);
				UIManager.Instance.ShowAlert(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.new_season"), theDate));

				PlayerPrefs.SetInt("is_alert_shwon_for_season_" + ServerNetworkManager.Instance.EloVersion, 1);

				
			}, 
			() => 
			{
				HideLoading();
			});


		}

		// 뉴스 버전이랑 내 버전이랑 비교 체크
		if (ServerNetworkManager.Instance.NewsVersion != -1 && !PlayerPrefs.HasKey("is_shown_news_version_" + ServerNetworkManager.Instance.NewsVersion))
		{
			uiPopupNews.Open();
			PlayerPrefs.SetInt("is_shown_news_version_" + ServerNetworkManager.Instance.NewsVersion, 1);
		}
	}

    //请求失败
	private void OnRequestPlayerInfoFailure(string reason)
	{
		HideLoading();
		Debug.Log("OutgameController.OnVerifyPlayerInfoFailure:" + reason);

		var _reason = reason;
		// When the device is offline, the server's reason text gives way to a localized connection
		// message.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
					_reason = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.CheckConnection");
		}

        //登录失败时，弹出窗口再次尝试登录
		UIManager.Instance.ShowAlertWithoutCancel(_reason, ()=>{
			UIManager.Instance.ShowCanvas("Loading Canvas");
			OnRetrieveAuthkey();
		}, null, true);
	}

	private void OnFailedRetrieveAuthkey()
	{
		Debug.Log("OutgameController.OnFailedRetrieveAuthkey");
		StartCoroutine(RetryRetriveAuthKey());
	}
	private IEnumerator RetryRetriveAuthKey()
	{
		// Polls every frame (yielding any plain value waits one frame) until the social user is
		// authenticated or about 10 seconds of frame time pass; on timeout it clears the login
		// mode and reloads the out-game scene.
		bool shouldReset = true;
		float passed = 0f;
		while (passed < 10f)
		{
			yield return -1f;
			passed += Time.deltaTime;
			if (Social.localUser.authenticated)
			{
				OnRetrieveAuthkey();
				shouldReset = false;
				break;
			}
		}
		if (shouldReset)
		{
			OptionManager.Instance.LoginMode = OptionManager.LoginModeType.UNSET;
			SceneChangeManager.Instance.LoadOutGame(true);
		}
	}

	public void BindAuthToExistingGuestAccount()
	{
		UIManager.Instance.ShowCanvas("Loading Canvas");
		SocialPlatformManager.Instance.LoginSocialService(OnBindAuthToExistingGuestAccount, OnFailedBindAuthToExistingGuestAccount);
	}
	private void OnBindAuthToExistingGuestAccount()
	{
		// With no authenticated social user the loading canvas stays up, because no other branch
		// hides it.
		if (Social.localUser.authenticated)
		{
			LinkAccountWithCurrentAuthKey();
		}
	}
	private void OnFailedBindAuthToExistingGuestAccount()
	{
		Debug.Log("OutgameController.OnFailedBindAuthToExistingGuestAccount");
		HideLoading();
		UIManager.Instance.ShowAlert("Binding Failed! You are not logged in.");
	}

    //发起登录
	private void LogIn()
	{
		UIManager.Instance.ShowCanvas("Loading Canvas");
		ServerNetworkManager.Instance.Login(OnLogInComplete, OnLogInFailure);
	}
	private void OnLogInComplete()
	{
		RetrieveAuthKey();
	}
	private void OnLogInFailure(string reason)
	{
		Debug.Log("OutgameController.OnLogInFailure");
		HideLoading();

		// Players below the minimum version get an alert that opens the store page and quits; any
		// other reason gives a retry-or-quit alert.
		if (reason == "below_min_version")
		{
			// 가장 최신 버전을 쓰지 않아 로그인 불가!
			UIManager.Instance.ShowAlert(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message." + reason), () => {
				GameObject.FindObjectOfType<PageOpen>().OpenMarketPage();
				Application.Quit();
			}, () => {}, true);
		}
		else 
		{
			var _reason = reason;
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				_reason = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.CheckConnection");
			}

			UIManager.Instance.ShowAlertWithoutCancel(_reason, () => {
				LogIn();
			}, () => {
				OnQuit();
			}, true);
		}
	}

    //将当前账户与社交平台账号绑定
	private void LinkAccountWithCurrentAuthKey()
	{
		// Links the current account to the authenticated social user's id; on success the mode
		// switches to PLATFORM_DEFAULT and the out-game scene reloads.
		ServerNetworkManager.Instance.LinkAccountWithCustomAuthkey(Social.localUser.id, OnLinkAccountWithCurrentAuthKey, OnLinkAccountWithCurrentAuthKeyFailed);
	}
	private void OnLinkAccountWithCurrentAuthKey()
	{
		HideLoading();
		OptionManager.Instance.LoginMode = OptionManager.LoginModeType.PLATFORM_DEFAULT;
		SceneChangeManager.Instance.LoadOutGame(true);
	}
	private void OnLinkAccountWithCurrentAuthKeyFailed()
	{
		HideLoading();
		Debug.Log("OutgameController.OnLinkAccountWithCurrentAuthKeyFailed");
		UIManager.Instance.ShowAlertLocalized("UI.Message.binding_failure");
	}

    //向服务端通知游戏状态
	private void ReportGameResult()
	{

		UIManager.Instance.ShowCanvas("Loading Canvas");
		// rank defaults to 1 and average to 0, which falls back to 1500 below when no other
		// player's elo is counted.
		int rank = 1;
		int average = 0;
		int total = PlayerInfoManager.Instance.lastBattleResult.Count;

		JsonData playResult = new JsonData();

		if (PlayerInfoManager.Instance.lastBattleGameplayMode == GameplayModeType.F4A_DEATHMATCH)
		{
			int count = 0;
			// In deathmatch the player's rank is its index plus one in lastBattleResult, and
			// average is the integer mean elo of all other entries. Example: others at 1400, 1500
			// and 1650 give 4550 / 3 = 1516.
			for (int i = 0; i < PlayerInfoManager.Instance.lastBattleResult.Count; i++)
			{
				if (PlayerInfoManager.Instance.lastBattleResult[i].isMine)
				{
					rank = i + 1;
					playResult["kill"] = PlayerInfoManager.Instance.lastBattleResult[i].kills;
					playResult["death"] = PlayerInfoManager.Instance.lastBattleResult[i].deaths;
					playResult["assist"] = PlayerInfoManager.Instance.lastBattleResult[i].assists;
					playResult["rank"] = rank;
				}
				else
				{
					average += PlayerInfoManager.Instance.lastBattleResult[i].elo;
					count++;
				}
			}
			if (count > 0)
			{
				average /= count;
			}
		}
		else // 2 vs 2
		{
			int count = 0;
			// In team mode a winner ranks 1, a loser ranks total, and anything else ranks max(1,
			// total / 2); with total 4 that is 2, with total 1 it is 1. Only teammates, never the
			// player, feed the average.
			foreach (BattleResult aResult in PlayerInfoManager.Instance.lastBattleResult)
			{
				if (aResult.isMine)
				{
					if (aResult.belongsToWinnerTeam)
					{
						rank = 1;
					}
					else if (aResult.belongsToLoserTeam)
					{
						rank = total;
					}
					else
					{
						rank = Mathf.Max(1, total / 2);
					}
					playResult["kill"] = aResult.kills;
					playResult["death"] = aResult.deaths;
					playResult["assist"] = aResult.assists;
					playResult["rank"] = rank;
				}
				else if (aResult.belongsToLocalPlayerCharacterTeam)
				{
					average += aResult.elo;
					count++;
				}
			}
			if (count > 0)
			{
				average /= count;
			}
		}
		// An average of zero, from no counted players or all zero elos, becomes 1500.
		if (average == 0)
		{
			average = 1500;
		}

		// unitType is 1 for matches with no room name and -1 when StartIngame received a room
		// name.
		int unitType = 1;
		if (RealtimeNetworkManager.Instance.CurrentRoomName != null)
		{
			unitType = -1;
		}

        //向服务器上传信息，回调成功失败判定
		ServerNetworkManager.Instance.ReportGameComplete(playResult.ToJson(), rank, total, average, unitType, OnReportGameResultComplete, () => { 
			HideLoading();
		});
	}

    //向服务器通知游戏完成
	private void OnReportGameResultComplete(GameCompleteResultData data)
	{
		HideLoading();

        //打开结算页面
		uiPopupResult.OpenWithValues(
			PlayerInfoManager.Instance.lastBattleResult, 
			data.previousLevel, 
			data.currentLevel, 
			data.currentLevel + 1, 
			data.reachedMaxLevel, 
			data.requiredEXP, 
			data.currentEXP, 
			data.rewardCoin, 
			data.rewardExp, 
			data.currentElo,
			data.rankByElo
		);

		// myResult is the player's one-based position in lastBattleResult, -1 if absent; positions
		// 1 to 3 each unlock a matching achievement.
		int i = 0;
		int myResult = -1;
		foreach (BattleResult aResult in PlayerInfoManager.Instance.lastBattleResult)
		{
			if (aResult.isMine)
			{
				myResult = i + 1;
			}
			i++;
		}

        //给对应玩家发送成就
		if (myResult == 1)
		{
			SocialPlatformManager.Instance.CompleteAchievement(SocialPlatformManager.AchievemenType.RESULT_1);
		}
		else if (myResult == 2)
		{
			SocialPlatformManager.Instance.CompleteAchievement(SocialPlatformManager.AchievemenType.RESULT_2);
		}
		else if (myResult == 3)
		{
			SocialPlatformManager.Instance.CompleteAchievement(SocialPlatformManager.AchievemenType.RESULT_3);
		}		

		// Clearing the result stops EnterGame from reporting the same battle again.
		PlayerInfoManager.Instance.lastBattleResult = null;
	}

    //宝箱开启条件与流程
	public void NormalBoxOpen()
	{
		// Does nothing, with no message, when the player owns no box.
		if (ServerNetworkManager.Instance.Box >= 1)
		{
			UIManager.Instance.ShowCanvas("Loading Canvas");
			ServerNetworkManager.Instance.BoxOpenNormal(OnNormalBoxOpen, HideLoading);
		}
	}
	private void OnNormalBoxOpen(HeroModel heroModel, bool isNew, int compensationAmount)
	{
		HideLoading();
		// Both the lobby view and the inventory popup must exist in the scene, since
		// FindObjectOfType's results are used directly.
		GameObject.FindObjectOfType<UIViewOutgameMain>().Refresh();
		GameObject.FindObjectOfType<UIPopupInventory>().Refresh();
		uiPopupBoxOpen.OpenWithValues(heroModel, isNew, compensationAmount);
		SocialPlatformManager.Instance.CompleteAchievement(SocialPlatformManager.AchievemenType.BOX_OPEN);
	}

    //购买物品，主要是宝箱、钻石类物品
    public void PurchaseItem(string id, bool isForVirtualCurrency, string nameOfItem = "")
	{
		Debug.Log("OutgameController.PurchaseItem: " + id);
		if (isForVirtualCurrency)
		{
			// Virtual currency purchases look the id up in BoxBundleList; the id must exist there,
			// because First throws when nothing matches.
			int cost = ServerNetworkManager.Instance.BoxBundleList.First(n => n.id == id).price;
            int qty = ServerNetworkManager.Instance.BoxBundleList.First(n => n.id == id).givingAmount;

			//钱币不够弹出提示框
			if (ServerNetworkManager.Instance.Coin < cost)
			{
				UIManager.Instance.ShowAlert(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.InsufficientCoins"));
				return;
			}

			string quantityText = string.Empty;

			// A quantity of 1 uses the singular localized box text; any other quantity uses the
			// plural one, and both receive qty as the format argument.
			if(qty == 1)
            {
                quantityText = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box.Singular"), qty);
            }else{
                quantityText = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Shop.Box"), qty);
            }

            //購入確認時のメッセージ
            string message = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.confirm_purchase"), quantityText);

			//提示框
			UIManager.Instance.ShowAlert(message, () => {

				UIManager.Instance.ShowCanvas("Loading Canvas");
				ServerNetworkManager.Instance.PurchaseItem(id, () => {
					HideLoading();
					OnPurchseItem();
				}, () => {
					HideLoading();
					UIManager.Instance.ShowAlertLocalized("UI.Message.purchase_failed");
				});
			
			}, () => {}, false);
		}
		else if (!ServerNetworkManager.Instance.IsAdsRemoved && ServerNetworkManager.Instance.CoinBundleList.First(n => n.id == id).isRemovingAds)
		{
			//购买去广告的礼包前先确认
			UIManager.Instance.ShowAlertLocalized("UI.Message.confirm_purchase_no_ads", () => {
				RealPurchase(id);
			}, () => {});
		}
		else
		{
            //否则直接购买
			RealPurchase(id);
		}
	}

    //礼包购买成功
	public void OnPurchseItem()
	{
		UIManager.Instance.ShowCanvas("Loading Canvas");
		ServerNetworkManager.Instance.GetInventory(() => {
			HideLoading();
			GameObject.FindObjectOfType<UIViewOutgameMain>().Refresh();
			
			UIManager.Instance.ShowAlertLocalized("UI.Message.thank_you");
			
			
		}, HideLoading);
	}
	private void RealPurchase(string id)
	{
		
		// iOS and Android post a buy-coin statistic and hand the id to their store SDKs; other
		// platforms credit coins directly through the server.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
            //统计购买到游戏内货币
			RenvevoStatisticsUtil.Instance.PostAction (RenvevoStatisticsAction.cw_buycoin,id);
			PurchaseManager.Instance.Purchase(id);
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			RenvevoStatisticsUtil.Instance.PostAction (RenvevoStatisticsAction.cw_buycoin,id);
			OneSDKDataUtils.getInstance().Purchase(id);
		}
		else
		{
            FakePurchase (id);
        }
    }

	private void FakePurchase(string id)
	{
		// Find returns null when no bundle matches; the callback then uses _model.givingAmount, so
		// the id must be in CoinBundleList.
		CoinBundleModel _model = ServerNetworkManager.Instance.CoinBundleList.Find( (CoinBundleModel c) => {
			return c.id == id;
		});
		WebRequestManager.Instance.RequestBuyCoin(_model.givingAmount, () => {
			// The local coin count changes only after the server accepts the request, and the
			// lobby refreshes through OnPurchseItem.
			ServerNetworkManager.Instance.ChangePlayerCoins(_model.givingAmount);
			UIManager.Instance.HideCanvas("Loading Canvas");
			GameObject.FindObjectOfType<OutgameController>().OnPurchseItem();
		}, 
		() => {
			UIManager.Instance.HideCanvas("Loading Canvas");
			UIManager.Instance.ShowAlert("Error. Your purchase information is invalid.");
		});
	}



	public void RefreshForApplicationRefocused()
	{
		
		UIManager.Instance.ShowCanvas("Loading Canvas");
		// Title data, inventory and leaderboard load one after another; a failure at any step goes
		// to OnLogInFailure, which offers a retry of the full login.
		ServerNetworkManager.Instance.GetTitleData(()=>{
			HideLoading();

			ServerNetworkManager.Instance.GetInventory(() => {
				HideLoading();

				ServerNetworkManager.Instance.GetLeaderboardElo(() => {
					HideLoading();
					GameObject.FindObjectOfType<UIViewOutgameMain>().Refresh();
				}, () => {OnLogInFailure("network");});
			},() => {OnLogInFailure("network");});
		},OnLogInFailure);
	}


	public void ReceiveDoubleReward()
	{
		UIManager.Instance.ShowCanvas("Loading Canvas");
		ServerNetworkManager.Instance.ReceiveDoubleReward(OnReceiveDoubleReward, HideLoading);
	}
	private void OnReceiveDoubleReward(int receivedAmount)
	{
		HideLoading();
		// Any pending success action runs before the thank-you alert, which shows the amount the
		// server returned.
		if (recentActionForSuccessfulAdd != null)
		{
			recentActionForSuccessfulAdd();
		}
		recentActionForSuccessfulAdd = null;
		UIManager.Instance.ShowAlert(string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.thank_you_with_rewards"), receivedAmount));
	}
	

	public void ReceiveFreeCoin()
	{
		UIManager.Instance.ShowCanvas("Loading Canvas");
		ServerNetworkManager.Instance.ReceiveFreeCoin(OnReceiveFreeCoin, HideLoading);
	}
	private void OnReceiveFreeCoin()
	{
		HideLoading();
		// The thank-you text is formatted with the fixed value 99, not a server amount; confirming
		// the alert reloads the inventory and refreshes the lobby.
		UIManager.Instance.ShowAlert(
			string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.thank_you_with_rewards"), 99),
			() => {
				UIManager.Instance.ShowCanvas("Loading Canvas");
				ServerNetworkManager.Instance.GetInventory(() => {
					HideLoading();
					GameObject.FindObjectOfType<UIViewOutgameMain>().Refresh();
				}, HideLoading);
			}
		);
	}

    //隐藏加载提示
	private void HideLoading()
	{
		// Every loading show in this class is paired with this call in each success and failure
		// callback.
		UIManager.Instance.HideCanvas("Loading Canvas");
	}

    //定义结果状态
	public class GameCompleteResultData
	{
		public int currentLevel = 1;
		public int previousLevel;
		public bool reachedMaxLevel;

		public int requiredEXP = 100;
		public int currentEXP = 50;

		public int rewardCoin = 1;
		public int rewardExp = 1;

		public int currentElo = 1500;
		public int rankByElo = 1;
	}
}
