/*
 * Controls a full-screen fade image on the Fade Canvas. CoverBlack makes it opaque at once, and
 * FadeIn clears it over 0.75 seconds, then hides the canvas after one second. FadeOut darkens it
 * over 0.75 seconds and leaves the canvas shown. Start covers the screen when shouldCoverWhenOpen
 * is set, which is the default.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIViewFadeHUD : MonoBehaviour
{
	#region member var

    [SerializeField] private Image fadeImage;
    [SerializeField] private bool shouldCoverWhenOpen = true;

	#endregion

	#region MonoBehaviour method

    void Start()
    {
        if (shouldCoverWhenOpen)
        {
            CoverBlack();
        }
    }

	#endregion

	#region public method

    public void CoverBlack()
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        fadeImage.CrossFadeAlpha(1, 0f, true);
    }

    public void FadeIn()
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        // Forced opaque first so the fade always starts from black; the true argument makes the
        // fade ignore time scale.
        fadeImage.CrossFadeAlpha(1, 0f, true);
        fadeImage.CrossFadeAlpha(0, 0.75f, true);
        StartCoroutine(HideFade());
    }

    private IEnumerator HideFade()
    {
        yield return new WaitForSeconds(1f);

        UIManager.Instance.HideCanvas("Fade Canvas");
    }

    public void FadeOut()
    {
        UIManager.Instance.ShowCanvas("Fade Canvas");

        fadeImage.CrossFadeAlpha(0, 0f, true);
        fadeImage.CrossFadeAlpha(1, 0.75f, true);
    }

	#endregion
}
