using UnityEngine;

/// <summary>
/// Emoticon floating over a character: the character's current emoticon shows for showTime
/// seconds after it arrives, then hides again.
/// </summary>
public class FloatingHUDItemEmoticon : MonoBehaviour
{
	[SerializeField] RectTransform happyHUD;
	[SerializeField] RectTransform angryHUD;
	[SerializeField] RectTransform sadHUD;
	[SerializeField] RectTransform surprisedHUD;
	[SerializeField] float showTime = 3.0f;
	[SerializeField] Vector3 offsetFromTarget = new Vector3(0f, 3.2f, 0f);

	CharacterEmoticon target;

	public CharacterEmoticon Target
	{
		get
		{
			return this.target;
		}
		set
		{
			this.target = value;
		}
	}

	void LateUpdate()
	{
		bool isShowing = this.target != null && this.target.HasEmoticon && Time.time - this.target.EmoticonTime < this.showTime;
		CharacterEmoticon.EmoticonType emoticon = isShowing ? this.target.CurrentEmoticon : CharacterEmoticon.EmoticonType.HAPPY;

		this.happyHUD.gameObject.SetActive(isShowing && emoticon == CharacterEmoticon.EmoticonType.HAPPY);
		this.angryHUD.gameObject.SetActive(isShowing && emoticon == CharacterEmoticon.EmoticonType.ANGRY);
		this.sadHUD.gameObject.SetActive(isShowing && emoticon == CharacterEmoticon.EmoticonType.SAD);
		this.surprisedHUD.gameObject.SetActive(isShowing && emoticon == CharacterEmoticon.EmoticonType.SURPRISED);

		if(this.target == null) return;

		// Puts the item on screen over the character.
		Camera viewCamera = Camera.main;
		if(viewCamera != null)
		{
			this.transform.position = viewCamera.WorldToScreenPoint(this.target.transform.position + this.offsetFromTarget);
		}
	}
}
