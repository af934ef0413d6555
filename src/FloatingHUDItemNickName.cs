using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Name tag floating over a character. The team is handed on to the tag's ally / enemy guide.
/// </summary>
public class FloatingHUDItemNickName : MonoBehaviour
{
	[SerializeField] Text nickNameText;
	[SerializeField] FollowingHUDTeamGuideLine teamGuideLine;
	[SerializeField] Vector3 offsetFromTarget = new Vector3(0f, 2.7f, 0f);

	CharacterName targetCharacterName;
	CharacterTeam targetCharacterTeam;
	string nickName;

	public CharacterName TargetCharacterName
	{
		get
		{
			return this.targetCharacterName;
		}
		set
		{
			this.targetCharacterName = value;
		}
	}

	public CharacterTeam TargetCharacterTeam
	{
		get
		{
			return this.targetCharacterTeam;
		}
		set
		{
			this.targetCharacterTeam = value;
			this.teamGuideLine.TargetCharacterTeam = value;
		}
	}

	public string NickName
	{
		get
		{
			return this.nickName;
		}
		set
		{
			this.nickName = value;
			this.nickNameText.text = value;
		}
	}

	void LateUpdate()
	{
		if(this.targetCharacterName == null) return;

		// Puts the item on screen over the character.
		Camera viewCamera = Camera.main;
		if(viewCamera != null)
		{
			this.transform.position = viewCamera.WorldToScreenPoint(this.targetCharacterName.transform.position + this.offsetFromTarget);
		}
	}
}
