/*
 * Keeps HUD items that belong to characters: health bars, additional health bars, nicknames and
 * emoticons. Each Add method creates an item from a prefab, points it at the owner component,
 * places it under this transform and records it in the matching list. The Remove method for the
 * same kind finds the item by its owner and destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIViewFloatingHUD : MonoBehaviour
{
	[SerializeField] Transform HUDItemHPPrefab;
	[SerializeField] Transform HUDItemAdditionalHPPrefab;
	[SerializeField] Transform HUDItemNickNamePrefab;
	[SerializeField] Transform HUDItemEmoticonPrefab;

	List<FloatingHUDItemHP> listOfHUDHP = new List<FloatingHUDItemHP>();
	List<FloatingHUDItemHP> listOfHUDAdditionalHP = new List<FloatingHUDItemHP>();
	List<FloatingHUDItemNickName> listOfNickName = new List<FloatingHUDItemNickName>();
	List<FloatingHUDItemEmoticon> listOfEmoticon = new List<FloatingHUDItemEmoticon>();

	
	public void AddHUDHealth(CharacterHealth owner)
	{
		FloatingHUDItemHP newItem = Instantiate(this.HUDItemHPPrefab).GetComponent<FloatingHUDItemHP>();
		newItem.Target = owner;
		newItem.TargetState = owner.GetComponent<CharacterState>();
		newItem.transform.name = "HUD Item HP: " + owner.transform.name;
		// Passing false keeps the prefab's local position, rotation and scale instead of its world
		// placement.
		newItem.transform.SetParent(this.transform, false);

		// Adding the same owner twice creates two items; RemoveHUDHealth then removes only the
		// first match.
		this.listOfHUDHP.Add(newItem);
	}

	public void RemoveHUDHealth(CharacterHealth owner)
	{
		// Matches by owner reference; an owner with no item is ignored.
		FloatingHUDItemHP target = this.listOfHUDHP.Find((n) => (n.Target == owner));
		if(target != null)
		{
			this.listOfHUDHP.Remove(target);
			Destroy(target.gameObject);
		}
	}

	public void AddHUDAdditionalHealth(CharacterHealth owner)
	{
		FloatingHUDItemHP newItem = Instantiate(this.HUDItemAdditionalHPPrefab).GetComponent<FloatingHUDItemHP>();
		newItem.Target = owner;
		newItem.TargetState = owner.GetComponent<CharacterState>();
		newItem.transform.name = "HUD Item Additional HP: " + owner.transform.name;
		newItem.transform.SetParent(this.transform, false);

		this.listOfHUDAdditionalHP.Add(newItem);
	}

	public void RemoveHUDAdditionalHealth(CharacterHealth owner)
	{
		FloatingHUDItemHP target = this.listOfHUDAdditionalHP.Find((n) => (n.Target == owner));
		if(target != null)
		{
			this.listOfHUDAdditionalHP.Remove(target);
			Destroy(target.gameObject);
		}
	}

	public void AddHUDCharacterName(CharacterName owner)
	{
		FloatingHUDItemNickName newItem = Instantiate(this.HUDItemNickNamePrefab).GetComponent<FloatingHUDItemNickName>();
		newItem.TargetCharacterName = owner;
		newItem.TargetCharacterTeam = owner.GetComponent<CharacterTeam>();
		// NickName is read once here, when the item is created.
		newItem.NickName = owner.NickName;
		newItem.transform.name = "HUD Item Nickname: " + owner.transform.name;
		newItem.transform.SetParent(this.transform, false);

		this.listOfNickName.Add(newItem);
	}

	public void RemoveHUDCharacterName(CharacterName owner)
	{
		FloatingHUDItemNickName target = this.listOfNickName.Find((n) => (n.TargetCharacterName == owner));
		if(target != null)
		{
			this.listOfNickName.Remove(target);
			Destroy(target.gameObject);
		}
	}

	public void AddHUDCharacterEmoticon(CharacterEmoticon owner)
	{
		FloatingHUDItemEmoticon newItem = Instantiate(this.HUDItemEmoticonPrefab).GetComponent<FloatingHUDItemEmoticon>();
		newItem.Target = owner;
		newItem.transform.name = "HUD Item Emoticon: " + owner.transform.name;
		newItem.transform.SetParent(this.transform, false);

		this.listOfEmoticon.Add(newItem);
	}

	public void RemoveHUDCharacterEmoticon(CharacterEmoticon owner)
	{
		FloatingHUDItemEmoticon target = this.listOfEmoticon.Find((n) => (n.Target == owner));
		if(target != null)
		{
			this.listOfEmoticon.Remove(target);
			Destroy(target.gameObject);
		}
	}
}
