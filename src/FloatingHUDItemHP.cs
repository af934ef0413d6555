using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HP bar floating over a character: LeftHP, or LeftAdditionalHP on the additional-HP prefab.
/// The bar shows only while the character is alive (also on the mech).
/// </summary>
public class FloatingHUDItemHP : MonoBehaviour
{
	[SerializeField] RectTransform barHUD;
	[SerializeField] Slider hpSlider;
	[SerializeField] bool isAdditionalHP;
	[SerializeField] Vector3 offsetFromTarget = new Vector3(0f, 2.4f, 0f);

	CharacterHealth target;
	CharacterState targetState;

	public CharacterHealth Target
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

	public CharacterState TargetState
	{
		get
		{
			return this.targetState;
		}
		set
		{
			this.targetState = value;
		}
	}

	void LateUpdate()
	{
		// The owner removes this item when the character is destroyed; until then nothing shows.
		if(this.target == null || this.targetState == null)
		{
			this.barHUD.gameObject.SetActive(false);
			return;
		}

		CharacterStateType state = this.targetState.CurrentState;
		bool isAlive = state == CharacterStateType.ALIVE || state == CharacterStateType.ON_MECH;

		this.barHUD.gameObject.SetActive(isAlive);
		if(isAlive)
		{
			this.hpSlider.value = this.isAdditionalHP ? this.target.LeftAdditionalHP : this.target.LeftHP;
		}

		FollowTarget();
	}

	/// <summary>
	/// Puts the item on screen over the character.
	/// </summary>
	void FollowTarget()
	{
		Camera viewCamera = Camera.main;
		if(viewCamera != null)
		{
			this.transform.position = viewCamera.WorldToScreenPoint(this.target.transform.position + this.offsetFromTarget);
		}
	}
}
