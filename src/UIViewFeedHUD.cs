/*
 * Shows two kinds of short-lived in-game messages: a feed list and an announcement banner that
 * shows one message at a time. AddKillFeed and AddNormalFeed create feed items from prefabs and
 * place them under feedHUD. The items are kept in a first-in, first-out queue capped at four, and
 * each new item starts a timer that removes the oldest entry. Announcements wait in their own
 * queue. ShowNextAnnounce takes one at a time and re-arms itself through ShowNextAnnounceAfter
 * until the queue is empty, then hides the banner. AddAnnounce and the running wait share
 * isAnnounceShowing and currentAfter, so a new announcement can cut the current display short.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using ExitGames.Client.Photon;

public class UIViewFeedHUD : MonoBehaviour
{
	[SerializeField] RectTransform feedHUD;
	[SerializeField] Transform killFeedItemPrefab;
	[SerializeField] Transform normalFeedItemPrefab;

	[SerializeField] RectTransform announceHUD;
	[SerializeField] RectTransform announce1KillIcon;
	[SerializeField] RectTransform announce2KillIcon;
	[SerializeField] RectTransform announce3KillIcon;
	[SerializeField] RectTransform announceDeathIcon;
	[SerializeField] Text announceText;

	bool isAnnounceShowing;
	/// <summary>
	/// Streak index of 0, 1 or 2, which selects the 1-, 2- or 3-kill icon; recentKillTime holds the
	/// network time when the streak started, and is -1 before the first kill.
	/// </summary>
	int recentKillCount;
	Queue<AnnounceData> announceDataList = new Queue<AnnounceData>();

	[SerializeField] float feedShowTime = 5.0f;
	/// <summary>
	/// Length of the current announcement wait. ShowNextAnnounceAfter reads it on every frame, so
	/// when AddAnnounce lowers it to 1.0 the running wait ends early.
	/// </summary>
	float currentAfter = 2.5f;
	Queue<Transform> feedQueue = new Queue<Transform>();
	double recentKillTime = -1;


	void Awake()
	{
		// Removes any feed items already placed under feedHUD in the scene, so feedQueue tracks
		// every item that remains.
		foreach(ListItemFeed item in this.feedHUD.GetComponentsInChildren<ListItemFeed>())
		{
			Destroy(item.gameObject);
		}
	}

	void Start()
	{
		// The queue is empty at this point, so this call hides the banner and clears
		// isAnnounceShowing.
		ShowNextAnnounce();
	}


	void PutFeed(Transform transformToAdd)
	{
		// Adding a fifth item first evicts the oldest one, so at most four stay on screen.
		if(this.feedQueue.Count >= 4)
			RemoveRecentFeed();

		this.feedQueue.Enqueue(transformToAdd);
		transformToAdd.SetParent(this.feedHUD, false);
		// Each timer removes whichever item is oldest when it fires, which is not necessarily the
		// item added here.
		StartCoroutine(RemoveRecentFeedAfter(this.feedShowTime));
	}

	IEnumerator RemoveRecentFeedAfter(float after)
	{
		yield return new WaitForSeconds(after);
		RemoveRecentFeed();
	}

	void RemoveRecentFeed()
	{
		// An empty queue makes this a no-op, so a timer that fires after its item was already
		// evicted does nothing.
		if(this.feedQueue.Count < 1) return;

		Transform item = this.feedQueue.Dequeue();
		Destroy(item.gameObject);
	}


	//Referenced by HUDController
	public void AddKillFeed(string killer, string victim, AttackMethod attackMethod, bool isKillerMine, bool isKillerAlly, bool isVictimMine, bool isVictimAlly)
	{
		Transform item = GameObject.Instantiate(this.killFeedItemPrefab);
		item.GetComponent<ListItemKillFeed>().SetFeed(killer, victim, attackMethod, isKillerMine, isKillerAlly, isVictimMine, isVictimAlly);
		PutFeed(item);
	}

	public void AddNormalFeed(string textToShow)
	{
		Transform item = GameObject.Instantiate(this.normalFeedItemPrefab);
		item.GetComponent<ListItemNormalFeed>().SetFeed(textToShow);
		PutFeed(item);
	}

	//Referenced by HUDController
	public void AddAnnounce(string other, bool isMine)
	{
		AnnounceData announceData = new AnnounceData();
		announceData.isMine = isMine;
		announceData.other = other;

		announceDataList.Enqueue(announceData);

		// If the banner is idle, the new message shows at once. Otherwise the current wait is
		// shortened to 1 s so the queue moves on sooner.
		if(this.isAnnounceShowing == false)
			ShowNextAnnounce();
		else
			this.currentAfter = 1.0f;
	}


	IEnumerator ShowNextAnnounceAfter(float after)
	{
		float passed = 0.0f;
		this.currentAfter = after;

		// currentAfter is re-read on each pass. For example, with a 2.5 s wait and 1.8 s already
		// passed, AddAnnounce sets it to 1.0 and the loop exits on the next frame.
		while(passed < this.currentAfter)
		{
			passed += Time.deltaTime;
			// Yielding a plain value resumes the coroutine on the next frame.
			yield return -1;
		}

		ShowNextAnnounce();
	}

	void ShowNextAnnounce()
	{
		if(this.announceDataList.Count == 0)
		{
			HideAnnounceHUD();
			return;
		}

		ShowAnnounceHUD();

		AnnounceData announceData = this.announceDataList.Dequeue();

		if(announceData.isMine)
		{
			this.announceDeathIcon.gameObject.SetActive(true);
			this.announce1KillIcon.gameObject.SetActive(false);
			this.announce2KillIcon.gameObject.SetActive(false);
			this.announce3KillIcon.gameObject.SetActive(false);

			this.announceText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.announce_death"), announceData.other);
		}
		else
		{
			this.announceDeathIcon.gameObject.SetActive(false);
			this.announce1KillIcon.gameObject.SetActive(false);
			this.announce2KillIcon.gameObject.SetActive(false);
			this.announce3KillIcon.gameObject.SetActive(false);

			// The 2.5 s window is measured from the first kill of the streak, because
			// recentKillTime is set only on a reset. Kills at 10.0, 11.0 and 12.6 give counts 0
			// and 1, then 0 again, because 12.6 - 10.0 >= 2.5. Death announcements leave the
			// streak untouched.
			if(this.recentKillTime != -1 && PhotonNetwork.time - this.recentKillTime < 2.5)
			{
				this.recentKillCount = Mathf.Clamp(this.recentKillCount + 1, 0, 2);
			}
			else
			{
				this.recentKillTime = PhotonNetwork.time;
				this.recentKillCount = 0;
			}

			if(this.recentKillCount == 0)
				this.announce1KillIcon.gameObject.SetActive(true);
			else if(this.recentKillCount == 1)
				this.announce2KillIcon.gameObject.SetActive(true);
			else if(this.recentKillCount == 2)
				this.announce3KillIcon.gameObject.SetActive(true);

			this.announceText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.announce_kill"), announceData.other);
		}

		// Makes both fitters recompute their width now, so the banner fits the new text.
		this.announceText.transform.parent.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
		this.announceText.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

		// The display lasts 1 s when more announcements are waiting, otherwise 2.5 s. After that,
		// the next call finds the queue empty and hides the banner.
		if(this.announceDataList.Count >= 1)
			StartCoroutine(ShowNextAnnounceAfter(1.0f));
		else
			StartCoroutine(ShowNextAnnounceAfter(2.5f));
	}

	void HideAnnounceHUD()
	{
		this.announceHUD.gameObject.SetActive(false);
		this.isAnnounceShowing = false;
	}

	void ShowAnnounceHUD()
	{
		this.announceHUD.gameObject.SetActive(true);
		this.isAnnounceShowing = true;
	}


	class AnnounceData
	{
		public bool isMine;
		public string other;
	}
}
