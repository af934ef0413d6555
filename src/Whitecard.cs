/*
 * Waits 0.25 s, fades the assigned Image to transparent over one second, then destroys its
 * GameObject, all timed in unscaled real time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Whitecard : MonoBehaviour {

	[SerializeField]
	private Image imageToUse;

	void Start () {
		StartCoroutine(DestroyThisAfterCrossFade());
	}

	private IEnumerator DestroyThisAfterCrossFade(){
		yield return new WaitForSecondsRealtime(0.25f);
		imageToUse.CrossFadeAlpha(0, 1, true);

		yield return new WaitForSecondsRealtime(1);
		Destroy(this.gameObject);
	}
}
