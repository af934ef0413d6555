/*
 * Runs a match phase timer shared through the room properties start_time and timer_mode. Only the
 * master client writes them, through SetTimer; every client reads them in the property callback.
 * Update derives the remaining seconds each frame from PhotonNetwork.time minus startTime and
 * calls CheckTimeOver when they reach zero. WAITING_OTHERS moves to READY_FOR_FIGHT or ENDING,
 * READY_FOR_FIGHT to FIGHTING and FIGHTING to ENDING, and an expired ENDING disconnects. A phase
 * change takes effect only when the properties come back, so local timerMode lags the master's
 * request.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class TimeController : Photon.PunBehaviour
{
	public enum TimerModeType
	{
		NONE = 0,
		WAITING_OTHERS,
		READY_FOR_FIGHT,
		FIGHTING,
		ENDING,
	}
	
	public const string startTimeKey = "start_time";
	public const string timerModeKey = "timer_mode";
	
	/// <summary>
	/// Phase lengths in seconds: waiting 600, ready 30, fighting 210 and ending 10, unless
	/// overridden in the inspector.
	/// </summary>
	[SerializeField] private int waitTime = 10 * 60;
	[SerializeField] private int readyTime = 30;
	[SerializeField] private int fightTime = 3 * 60 + 30;
	[SerializeField] private int endingTime = 10;
	
	/// <summary>
	/// Server time at which the current phase began, taken from the start_time room property.
	/// </summary>
	private double startTime;
	public TimerModeType timerMode;

	/// <summary>
	/// Last frame's remaining seconds; comparing against it lets per-second logic run once per
	/// displayed second.
	/// </summary>
	private int previousTimeToShow;
	
	#region Getter Methods
	
	public bool IsPhotonTimeAvail
	{
		get
		{
			// PhotonNetwork.time reads as zero until server time is known, so a near-zero value
			// counts as unavailable.
			return PhotonNetwork.time >= 0.0001f;
		}
	}
	
	#endregion
	#region Unity Event Methods
	
	private void Update()
	{
		int timeToShow = CalcTimeToShow();
		
		// Fires only on the change into zero, so CheckTimeOver runs once per phase and not on
		// every frame spent at zero.
		if (timeToShow == 0 && previousTimeToShow != 0)
		{
			CheckTimeOver();
		}
		else if (previousTimeToShow != timeToShow)
		{
			LogicShouldRunForEvery1Secs(timeToShow);
		}
		
		previousTimeToShow = timeToShow;
		
		// 일정 시간이 지난 후, 방을 강제로 닫음.
		if (timeToShow == 10000 && PhotonNetwork.inRoom && PhotonNetwork.room.IsOpen)
		{
			// 10000 is the upper clamp of CalcTimeToShow, reached only when startTime lies far
			// ahead of current time, for example more than 9400 seconds ahead during a 600-second
			// wait.
			PhotonNetwork.room.IsOpen = false;
		}
	}

	private void OnDisable()
	{
		if (PlayerInfoManager.Instance == null)
		{
			return;
		}
		
		// Records seconds elapsed in the current phase, then replaces that with 1000 for ENDING or
		// 0 for NONE.
		PlayerInfoManager.Instance.lastBattleTime = (float) (PhotonNetwork.time - this.startTime);
		if (timerMode == TimerModeType.ENDING)
		{
			PlayerInfoManager.Instance.lastBattleTime = 1000f;
		}
		else if (timerMode == TimerModeType.NONE)
		{
			PlayerInfoManager.Instance.lastBattleTime = 0f;
		}
	}
	
	#endregion
	#region Private Methods
	
	private void LogicShouldRunForEvery1Secs(int timeToUse)
	{
		if (timerMode == TimerModeType.WAITING_OTHERS)
		{
			// These are remaining-second marks: with the default 600-second wait, 575 is 25
			// seconds in, when the room filter is loosened, and 555 is 45 seconds in, when the
			// master starts the ready phase.
			if (timeToUse == 575 && PhotonNetwork.isMasterClient && PhotonNetwork.inRoom)
			{
				RealtimeNetworkManager.Instance.LooseRoomFilter();
			}
			
			if (timeToUse == 555 && PhotonNetwork.isMasterClient && PhotonNetwork.inRoom)
			{
				SetTimer(TimerModeType.READY_FOR_FIGHT);
			}
		}
		else if (timerMode == TimerModeType.FIGHTING)
		{
			if (timeToUse == 30)
			{
				SoundManager.Instance.PlayBGMfor30();

				if (OptionManager.Instance.IsVibrationOn)
				{
					Handheld.Vibrate();
				}
			}
			// From 75 seconds left, the master calls CloseRoom on each new second for as long as
			// the room still reports open.
			if (timeToUse <= 75 && PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && PhotonNetwork.room.IsOpen)
			{
				RealtimeNetworkManager.Instance.CloseRoom();
			}
		}
		else if (timerMode == TimerModeType.ENDING)
		{
			if (PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && PhotonNetwork.room.IsOpen)
			{
				RealtimeNetworkManager.Instance.CloseRoom();
			}
		}
	}
	
	private void CheckTimeOver()
	{
		if (PhotonNetwork.room == null)
		{
			return;
		}
		
		if (!IsPhotonTimeAvail)
		{
			return;
		}
		
		// Recomputed here because callers such as OnMasterClientSwitched do not check that the
		// phase has actually run out.
		if (CalcTimeToShow() != 0)
		{
			return;
		}
		
		switch (timerMode)
		{
			case TimerModeType.WAITING_OTHERS :
				// A wait that expires without the ready phase starting skips fighting and goes
				// straight to ENDING.
				SetTimer(TimerModeType.ENDING);
				break;
			
			case TimerModeType.READY_FOR_FIGHT :
				SetTimer(TimerModeType.FIGHTING);
				break;
			
			case TimerModeType.FIGHTING :
				SetTimer(TimerModeType.ENDING);
				break;
			
			case TimerModeType.ENDING :
				// This branch has no master check, so every client whose ENDING time runs out
				// disconnects itself.
				if (!PhotonHandler.AppQuits && PhotonNetwork.connected)
				{
					PhotonNetwork.Disconnect();
				}
				break;
		}
	}
	
	private void SetTimer(TimerModeType newTimerMode)
	{
		// Non-master calls do nothing, so only the master's requests change the phase for the
		// room.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
		
		if (!IsPhotonTimeAvail)
		{
			// Retries on the next frame, and again on each frame after that, until server time
			// becomes available.
			StartCoroutine(SetTimerAfter1Tick(newTimerMode));
			return;
		}

		Debug.Log("TimeController.SetTimer: " + newTimerMode);
		// Both keys are sent in one update so clients receive the new start time and mode
		// together; timerMode itself changes only in the property callback.
		PhotonNetwork.room.SetCustomProperties(new Hashtable
		{
			{ startTimeKey, PhotonNetwork.time },
			{ timerModeKey, newTimerMode }
		});
	}
	
	private IEnumerator SetTimerAfter1Tick(TimerModeType newTimerMode)
	{
		// Yielding a plain value such as -1 makes the coroutine resume on the next frame.
		yield return -1;
		SetTimer(newTimerMode);
	}

	private void OnSetTimer(TimerModeType newTimerMode)
	{
		// Runs on every client when the new mode arrives, so every device with vibration enabled
		// vibrates on entering READY_FOR_FIGHT or ENDING.
		if (newTimerMode == TimerModeType.READY_FOR_FIGHT || newTimerMode == TimerModeType.ENDING)
		{
			if (OptionManager.Instance.IsVibrationOn)
			{
				Handheld.Vibrate();
			}
		}
	}
	
	#endregion
	#region Public Methods
	
	/// <summary>
	/// Remaining seconds, with elapsed time truncated and the result clamped to 0..10000; NONE
	/// gives 0. For example in FIGHTING with startTime 100.0 and time 160.7, elapsed is 60 and the
	/// result is 210 - 60 = 150.
	/// </summary>
	public int CalcTimeToShow()
	{
		int result = 0;
		
		switch (timerMode)
		{
			case TimerModeType.WAITING_OTHERS :
				if (PhotonNetwork.room != null && IsPhotonTimeAvail)
				{
					result = Mathf.Clamp(waitTime - (int) (PhotonNetwork.time - startTime), 0, 10000);
				}
				else
				{
					// Before a room or server time exists, the full wait time is shown.
					result = waitTime;
				}
				break;

			case TimerModeType.READY_FOR_FIGHT :
				result = Mathf.Clamp(this.readyTime - (int) (PhotonNetwork.time - startTime), 0, 10000);
				break;
			
			case TimerModeType.FIGHTING :
				result = Mathf.Clamp(fightTime - (int) (PhotonNetwork.time - startTime), 0, 10000);
				break;
			
			case TimerModeType.ENDING :
				result = Mathf.Clamp(this.endingTime - (int) (PhotonNetwork.time - startTime), 0, 10000);
				break;
		}

		return result;
	}

	public void InitializeAfterMapLoad()
	{
		if (timerMode == TimerModeType.NONE)
		{
			// Only a master call in the NONE state starts the wait; calls in any other state do
			// nothing.
			SetTimer(TimerModeType.WAITING_OTHERS);
		}
	}
	
	#endregion
	#region Message Listener Override Methods
	
	public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		if (timerMode == TimerModeType.NONE)
		{
			// A room without start_time has never had its timer started, so the new master starts
			// the wait phase.
			if (!PhotonNetwork.room.CustomProperties.ContainsKey(startTimeKey))
			{
				// 시간 정보 설정이 안됨 → 싱글모드 → 시간을 설정해줌.
				SetTimer(TimerModeType.WAITING_OTHERS);
			}
		}
		else if (newMasterClient == PhotonNetwork.player)
		{
			// Lets the new master advance a phase that ran out while no master was there to do it.
			CheckTimeOver();
		}
	}
	
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// As soon as a second player is in the room, the remaining wait is skipped. Every client
		// handles the event, but only the master's SetTimer call has an effect.
		if (this.timerMode == TimerModeType.WAITING_OTHERS && PhotonNetwork.room.PlayerCount >= 2)
		{
			SetTimer(TimerModeType.READY_FOR_FIGHT);
		}
	}
	
	public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
	{
		if (propertiesThatChanged.ContainsKey(startTimeKey))
		{
			// The phase arrives as a stored property value and is cast back to TimerModeType.
			this.startTime = (double) propertiesThatChanged[startTimeKey];
		}
		if (propertiesThatChanged.ContainsKey(timerModeKey))
		{
			this.timerMode = (TimerModeType) propertiesThatChanged[timerModeKey];
			OnSetTimer(this.timerMode);
		}
	}
	
	#endregion
}
