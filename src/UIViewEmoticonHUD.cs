/*
 * Runs the in-match emoticon menu, where the main button toggles between its icon and a menu of
 * four emoticon buttons. Choosing one sends that emoticon through the local player's
 * CharacterEmoticon, closes the menu and blocks the main button for a while. The CharacterEmoticon
 * is looked up on first use from the Photon local player's tag object, which must be a GameObject
 * carrying that component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIViewEmoticonHUD : MonoBehaviour
{
    #region member var

    [SerializeField] private Button emoticonButton;
    [SerializeField] private Image emoticonImage;
    [SerializeField] private Image closeImage;
    [SerializeField] private Button happyButton;
    [SerializeField] private Button angryButton;
    [SerializeField] private Button sadButton;
    [SerializeField] private Button surpriseButton;
    [SerializeField] private CharacterEmoticon characterEmoticon;

    #endregion

    #region public method

    public UIViewEmoticonHUD()
	{

	}

    /// <summary>
    /// Dims the icon to 0.15 alpha at once and disables the button. After 4.5 seconds it fades back
    /// to full alpha over 0.5 seconds and is enabled again.
    /// </summary>
    private IEnumerator BlockEmoticonButtonFor()
    {
        emoticonImage.CrossFadeAlpha(0.15f, 0f, true);
        emoticonButton.enabled = false;

        yield return new WaitForSeconds(4.5f);

        emoticonImage.CrossFadeAlpha(1, 0.5f, true);
        emoticonButton.enabled = true;
    }

    public void OnEmoticonButton()
    {
        // An active icon means the menu is closed, so this branch opens it; the other branch
        // closes it.
        if (emoticonImage.gameObject.activeSelf)
        {
            emoticonImage.gameObject.SetActive(false);
            closeImage.gameObject.SetActive(true);
            happyButton.gameObject.SetActive(true);
            angryButton.gameObject.SetActive(true);
            sadButton.gameObject.SetActive(true);
            surpriseButton.gameObject.SetActive(true);
        }
        else
        {
            emoticonImage.gameObject.SetActive(true);
            closeImage.gameObject.SetActive(false);
            happyButton.gameObject.SetActive(false);
            angryButton.gameObject.SetActive(false);
            sadButton.gameObject.SetActive(false);
            surpriseButton.gameObject.SetActive(false);
        }
    }

    public void OnHappyButton()
    {
        if (characterEmoticon == null)
        {
            // Cached on first use; the player's tag object must already hold the player's
            // GameObject.
            characterEmoticon = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterEmoticon>();
        }
        characterEmoticon.SetEmoticon(CharacterEmoticon.EmoticonType.HAPPY);

        // The menu is open here, so this call closes it and shows the icon again before the block
        // dims it.
        OnEmoticonButton();
        StartCoroutine(BlockEmoticonButtonFor());
    }

    public void OnAngryButton()
    {
        if (characterEmoticon == null)
        {
            characterEmoticon = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterEmoticon>();
        }
        characterEmoticon.SetEmoticon(CharacterEmoticon.EmoticonType.ANGRY);

        OnEmoticonButton();
        StartCoroutine(BlockEmoticonButtonFor());
    }

    public void OnSadButton()
    {
        if (characterEmoticon == null)
        {
            characterEmoticon = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterEmoticon>();
        }
        characterEmoticon.SetEmoticon(CharacterEmoticon.EmoticonType.SAD);

        OnEmoticonButton();
        StartCoroutine(BlockEmoticonButtonFor());
    }

    public void OnSurprisedButton()
    {
        if (characterEmoticon == null)
        {
            characterEmoticon = ((GameObject)PhotonNetwork.player.TagObject).GetComponent<CharacterEmoticon>();
        }
        characterEmoticon.SetEmoticon(CharacterEmoticon.EmoticonType.SURPRISED);

        OnEmoticonButton();
        StartCoroutine(BlockEmoticonButtonFor());
    }

    #endregion
}
