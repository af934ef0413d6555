/*
 * Names a networked character and sets its display name when it is instantiated, then adds it to
 * the floating HUD and posts an "enter" line to the feed. A non-zero character ID in the
 * instantiation data gives a localized bot name, and zero gives the sending player's nickname. On
 * destroy it removes the HUD entry and, if still connected, posts a "leave" line that uses the
 * same nickname.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;
using ExitGames.Client.Photon;
using SmartLocalization;

public class CharacterName : PunBehaviour {
	[SerializeField] private string nickname;

	[SerializeField] private string identifier;
	public string NickName {
		get {
			return nickname;
		}
	}

	public string Identifier {
		get {
			return identifier;
		}
	}

	/*
	=====================
	Unity methods
	=====================
	*/
	/*
	 * On Destroy
	 */
	void OnDestroy() {
		// Remove HUD
		UIViewFloatingHUD floatingHUD = FindObjectOfType<UIViewFloatingHUD>();

		if (floatingHUD != null) {
			floatingHUD.RemoveHUDCharacterName(this);
		}

		// Add feed
		if (PhotonNetwork.connected) {
			UIViewFeedHUD feedHUD = FindObjectOfType<UIViewFeedHUD>();

			if (feedHUD != null) {
				feedHUD.AddNormalFeed(string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.feed_leave"), NickName));
			}
		}
	}

	/*
	=====================
	Photon methods
	=====================
	*/

	/*
	 * [Photon Event] On Photon Instantiated
	 */
	public override void OnPhotonInstantiate(PhotonMessageInfo info) {
		// The identifier is the sending player's ID as text, so every character spawned by one
		// player shares it, and only characterID in the object name tells bots apart.
		identifier = info.sender.ID.ToString();

		// Index 2 of the instantiation data is the character ID: 0 is the player's own character,
		// and any other value is an AI character, for example 3 reads the localized key "Bot.3".
		int characterID = (int) photonView.instantiationData[2];

		if (info.sender != PhotonNetwork.player) {
			if (characterID != 0) {
				gameObject.name = string.Format("Character (Remote AI, {0} (Of player {1}))", characterID, identifier);
				nickname = LanguageManager.Instance.GetTextValue("Bot." + characterID);
			}
			else {
				gameObject.name = string.Format("Character (Remote, {0})", identifier);
				nickname = info.sender.NickName;
				// Only the player's own character is stored as the sender's TagObject, so the
				// player's bots never replace it.
				info.sender.TagObject = gameObject;
			}
		}
		else {
			if (characterID != 0) {
				gameObject.name = string.Format("Character (Local AI, {0} (Of player {1}))", characterID, identifier);
				nickname = LanguageManager.Instance.GetTextValue("Bot." + characterID);
			}
			else {
				gameObject.name = string.Format("Character (Local, {0})", identifier);
				nickname = info.sender.NickName;
				info.sender.TagObject = gameObject;
			}
		}

		// Add HUD
		UIViewFloatingHUD floatingHUD = FindObjectOfType<UIViewFloatingHUD>();

		if (floatingHUD != null) {
			floatingHUD.AddHUDCharacterName(this);
		}

		// Add feed
		UIViewFeedHUD feedHUD = FindObjectOfType<UIViewFeedHUD>();

		if (feedHUD != null) {
			feedHUD.AddNormalFeed(string.Format(LanguageManager.Instance.GetTextValue("UI.Ingame.feed_enter"), NickName));
		}
	}
}
