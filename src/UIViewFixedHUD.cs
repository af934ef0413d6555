/*
 * Drives the fixed in-game HUD panels for the local player: match timer, kill/death/assist counts,
 * weapon and ammo, room id and team scores. Update polls the timer, weapon and room id on every
 * frame. Each compares against a cached previous value, so a Text is rewritten only when its
 * source changes. KDA counts and team scores are refreshed from Photon property-change callbacks
 * instead; each callback starts a coroutine that reads the values one frame later. TimeController
 * and ScoreBoardController are looked up once in Awake, and the timer, room-id and team-score code
 * reads from them.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using ExitGames.Client.Photon;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class UIViewFixedHUD : Photon.PunBehaviour
{
	[SerializeField] RectTransform timeHUD;
	[SerializeField] Text timeText;
	[SerializeField] Text timeExplanationText;
	
	[SerializeField] RectTransform kdaHUD;
	[SerializeField] Text kdaText;

	[SerializeField] RectTransform weaponHUD;
	[SerializeField] Text weaponText;
	[SerializeField] Text ammoText;

	[SerializeField] RectTransform SecsLeft30HUD;
	[SerializeField] Text SecsLeft30Text;

	[SerializeField] RectTransform gameIDHUD;
	[SerializeField] Text gameIDText;

	[SerializeField] RectTransform smallGameIDHUD;
	[SerializeField] Text smallGameIDText;

	[SerializeField] RectTransform teamScoreHUD;
	[SerializeField] Text myTeamScoreText;
	[SerializeField] Text enemyTeamScoreText;

	TimeController timeController;
	/// <summary>
	/// The last timer mode whose explanation text was written; it starts at the enum's default
	/// value.
	/// </summary>
	TimeController.TimerModeType previousTimeMode;

	ScoreBoardController scoreBoardController;

	CharacterInventory characterInventory;
	/// <summary>
	/// Cached so weapon and ammo changes can be detected; the ammo pair starts at 0.
	/// </summary>
	Weapon previousWeapon;
	int previousAmmo;
	int previousMaxAmmo;

	CharacterStat characterStat;

	/// <summary>
	/// Starts at -1, so any other first value from CalcTimeToShow is drawn on the first frame.
	/// </summary>
	int	previousTime = -1;


	void Awake()
	{
		this.timeController = FindObjectOfType<TimeController>();
		this.scoreBoardController = FindObjectOfType<ScoreBoardController>();
	}


	void Start()
	{
		// The room name is read once. smallGameIDText shows it as is, while gameIDText puts it
		// into the localized template.
		this.gameIDText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.GameId"), RealtimeNetworkManager.Instance.CurrentRoomName);
		this.smallGameIDText.text = RealtimeNetworkManager.Instance.CurrentRoomName;

		// The team score panel is set here for the mode known at start; UpdateTeamScoreHUD shows or
		// hides it again once the room's mode arrives.
		if(RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
		{
			this.teamScoreHUD.gameObject.SetActive(true);
		}
		else
		{
			this.teamScoreHUD.gameObject.SetActive(false);
		}
	}


	void Update()
	{
		UpdateTimeHUD();
		UpdateWeaponHUD();
		UpdateGameIDHUD();
	}


	void UpdateTimeHUD()
	{
		int time = this.timeController.CalcTimeToShow();

		// Runs only when the shown second changes. For example, going from 31 to 30 during
		// FIGHTING shows the banner, and going from 30 to 29 hides it, so the banner stays up for
		// just that one displayed value.
		if(this.previousTime != time)
		{
			this.timeText.text = ConverstSecToString(time);
			this.previousTime = time;

			if( this.timeController.timerMode == TimeController.TimerModeType.FIGHTING && 
				(time == 30 || time == 3 || time == 2 || time == 1))
			{
				this.SecsLeft30HUD.gameObject.SetActive(true);
				this.SecsLeft30Text.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.LeftTime"), time);
			}
			else
			{
				this.SecsLeft30HUD.gameObject.SetActive(false);
			}
		}

		// The explanation text is rewritten only when the mode changes; a mode outside these four
		// keeps the previous text.
		if(this.previousTimeMode != this.timeController.timerMode)
		{
			switch(this.timeController.timerMode)
			{
				case TimeController.TimerModeType.WAITING_OTHERS:
					this.timeExplanationText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.timer_waiting");
					break;
				case TimeController.TimerModeType.READY_FOR_FIGHT:
					this.timeExplanationText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.timer_ready");
					break;
				case TimeController.TimerModeType.FIGHTING:
					this.timeExplanationText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.timer_playing");
					break;
				case TimeController.TimerModeType.ENDING:
					this.timeExplanationText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.timer_ending");
					break;
			}
			this.previousTimeMode = this.timeController.timerMode;
		}
	}


	static string ConverstSecToString(int time)
	{
		// Splits the time into minutes and seconds, each zero-padded to two digits: 125 gives 2
		// and 5, printed as 02:05.
		int quotient = time / 60;
		int remainder = time - (quotient * 60);
		return string.Format("{0:D2}:{1:D2}", quotient, remainder);
	}


	void UpdateKDAHUD()
	{
		this.kdaText.text = string.Format("{0}/{1}/{2}", 
			PhotonNetwork.player.GetKillCount(0),
			PhotonNetwork.player.GetDieCount(0),
			PhotonNetwork.player.GetAssistCount(0));
	}

	/// <summary>
	/// Started from OnPhotonPlayerPropertiesChanged; yielding -1 runs UpdateKDAHUD one frame after
	/// the callback.
	/// </summary>
	IEnumerator UpdateKDAHUDAfter1TickCoroutine()
	{
		yield return -1;
		UpdateKDAHUD();
	}


	void UpdateWeaponHUD()
	{
		// Until the client is connected and the local player's TagObject is set, the weapon panel
		// keeps its old text.
		if(PhotonNetwork.connected == false	||
			PhotonNetwork.player == null ||
			PhotonNetwork.player.TagObject == null) return;

		if(this.characterInventory == null)
		{
			// TagObject is cast to GameObject, so it must hold the local player's character
			// object. The component is cached after the first successful lookup.
			this.characterInventory = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterInventory>();
		}
		if(this.characterInventory == null || this.characterInventory.CurrentWeapon == null) return;


		if(this.characterStat == null)
		{
			this.characterStat = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterStat>();
		}
		// Returns early until a CharacterStat is found on the same object.
		if(this.characterStat == null) return;


		//weapon
		if(this.previousWeapon != this.characterInventory.CurrentWeapon)
		{
			// The localization key is UI.Ingame.weapon_ followed by the weapon's show name.
			this.weaponText.text = LanguageManager.Instance.GetTextValue("UI.Ingame.weapon_" + this.characterInventory.CurrentWeapon.WeaponShowName);
			this.previousWeapon = this.characterInventory.CurrentWeapon;
		}

		if(this.previousMaxAmmo != this.characterInventory.CurrentWeapon.MaxAmmo ||
			this.previousAmmo != this.characterInventory.CurrentWeapon.Ammo)
		{
			// A MaxAmmo of -1 marks unlimited ammo and is shown as infinity signs. Otherwise, for
			// example, Ammo 12 and MaxAmmo 30 show as 12/30.
			if(this.characterInventory.CurrentWeapon.MaxAmmo == -1)
				this.ammoText.text = "∞/∞";
			else
				this.ammoText.text = string.Format("{0}/{1}", 
					this.characterInventory.CurrentWeapon.Ammo, 
					this.characterInventory.CurrentWeapon.MaxAmmo);

			this.previousMaxAmmo = this.characterInventory.CurrentWeapon.MaxAmmo;
			this.previousAmmo = this.characterInventory.CurrentWeapon.Ammo;
		}
	}

	void UpdateGameIDHUD()
	{
		// Shows the large id panel while waiting or getting ready, and the small one while
		// fighting. Neither is shown during ENDING or when there is no room name.
		if(RealtimeNetworkManager.Instance.CurrentRoomName != null)
		{
			if(this.timeController.timerMode == TimeController.TimerModeType.WAITING_OTHERS ||
				this.timeController.timerMode == TimeController.TimerModeType.READY_FOR_FIGHT)
			{
				this.gameIDHUD.gameObject.SetActive(true);
				this.smallGameIDHUD.gameObject.SetActive(false);
			}
			else if(this.timeController.timerMode == TimeController.TimerModeType.FIGHTING)
			{
				this.gameIDHUD.gameObject.SetActive(false);
				this.smallGameIDHUD.gameObject.SetActive(true);
			}
			else
			{
				this.gameIDHUD.gameObject.SetActive(false);
				this.smallGameIDHUD.gameObject.SetActive(false);
			}
		}
		else
		{
			this.gameIDHUD.gameObject.SetActive(false);
			this.smallGameIDHUD.gameObject.SetActive(false);
		}
	}


	void UpdateTeamScoreHUD()
	{
		// Unlike Start, this also fills in both score texts from ScoreBoardController.
		if(RealtimeNetworkManager.Instance.GameplayMode == GameplayModeType.TEAM_DEATHMATCH)
		{
			this.teamScoreHUD.gameObject.SetActive(true);
			this.myTeamScoreText.text = this.scoreBoardController.MyTeamScore.ToString();
			this.enemyTeamScoreText.text = this.scoreBoardController.EnemyTeamScore.ToString();
		}
		else
		{
			this.teamScoreHUD.gameObject.SetActive(false);
		}
	}

	IEnumerator UpdateTeamScoreHUDAfter1TickCoroutine()
	{
		yield return -1;
		UpdateTeamScoreHUD();
	}


	// PUN property changed callback
	public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		// PUN passes the player at index 0 and the table of changed properties at index 1; if
		// either cast fails, the null check below ignores the event.
		PhotonPlayer targetPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
		Hashtable changedProps = playerAndUpdatedProps[1] as Hashtable;

		if(targetPlayer == null || changedProps == null) return;

		//current only
		if(PhotonNetwork.player == targetPlayer)
		{
			// Only these score keys matter; other property changes on the local player leave the
			// KDA text alone.
			if( changedProps.ContainsKey("score_kill0") ||
				changedProps.ContainsKey("score_die0") ||
				changedProps.ContainsKey("score_assist0") ||
				changedProps.ContainsKey("score0"))
			{
				//wait 1 tick
				StartCoroutine(UpdateKDAHUDAfter1TickCoroutine());
			}
		}
	}

	// PUN custom room property changed callback
	public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
	{
		// A change to the gameplay mode or either team score key triggers a score refresh one frame later.
		if( propertiesThatChanged.ContainsKey(RealtimeNetworkManager.gameplayModeKey) ||
			propertiesThatChanged.ContainsKey(TeamController.team1ScoreKey) ||
			propertiesThatChanged.ContainsKey(TeamController.team2ScoreKey))
		{
			//wait 1 tick
			StartCoroutine(UpdateTeamScoreHUDAfter1TickCoroutine());
		}
	}
}
