/*
 * Hides the loading image when the scene starts and shows it again one second later, through a
 * coroutine started once in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SmartLocalization;
using System.Collections.Generic;

public class UIViewLoading : MonoBehaviour
{
	[SerializeField] Image loadingImage;
	[SerializeField] Image loadingLogo;

	void Start()
	{
		StartCoroutine(ShowLoading());
	}
	
	IEnumerator ShowLoading()
	{
		loadingImage.gameObject.SetActive (false);
		yield return new WaitForSeconds(1.0f);
		loadingImage.gameObject.SetActive(true);
		
	}

}
