/*
 * Renders one hero card: localized name, bonus list, a rank plate colored by rank, a thumbnail
 * loaded by skin id and, optionally, the select buttons. UpdateEntity stores the HeroModel that
 * RefreshButton and OnSelectButton later read, so it must run before either. RefreshButton shows
 * one of three mutually exclusive buttons based on the current selection and ownership. It can be
 * called alone when only the selection changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class ListItemHero : MonoBehaviour
{
    // PRIVATE
    private HeroModel referencedHero;

    // PRIVATE INSPECTOR
    [SerializeField]
    private Text heroNameText;

    [SerializeField]
    private Image heroRankPlate;

    [SerializeField]
    private Text heroRankText;

    [SerializeField]
    private Color normalColor;

    [SerializeField]
    private Color rareColor;

    [SerializeField]
    private Color heroicColor;

    [SerializeField]
    private Color legendaryColor;

    [SerializeField]
    private Image heroThumbnail;

    [SerializeField]
    private Text heroDescText;

    [SerializeField]
    private RectTransform selectButton;

    [SerializeField]
    private RectTransform selectedButton;

    [SerializeField]
    private RectTransform notAvailButton;

    [SerializeField]
    private Transform alert;

    // PUBLIC METHOD
    public void UpdateEntity(HeroModel heroModel, bool shouldUpdateButtons, bool isHiddenButPossessed)
    {
        referencedHero = heroModel;

        heroNameText.text = LanguageManager.Instance.GetTextValue("Hero." + heroModel.heroID);

        string description = string.Empty;

        // Each bonus becomes its own line ending in a newline, with its value formatted into the
        // localized template keyed by the bonus name.
        foreach (KeyValuePair<string, int> pair in heroModel.bonusList)
        {
            description += ("◎ " + string.Format(LanguageManager.Instance.GetTextValue("Bonus." + pair.Key), pair.Value)) + "\n";
        }
        // An empty bonus list yields one "none" line instead of an empty description.
        if (heroModel.bonusList.Count == 0)
        {
            description += "◎ " + LanguageManager.Instance.GetTextValue("Bonus.None");
        }

        heroDescText.text = description;

        // A rank outside these four cases leaves the plate color, text color and rank text as they
        // were before this call.
        switch (heroModel.rank)
        {
            case "hero_normal":
                heroRankPlate.color = normalColor;
                heroRankText.color = normalColor;
                heroRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_normal");
                break;
            case "hero_rare":
                heroRankPlate.color = rareColor;
                heroRankText.color = rareColor;
                heroRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_rare");
                break;
            case "hero_heroic":
                heroRankPlate.color = heroicColor;
                heroRankText.color = heroicColor;
                heroRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_heroic");
                break;
            case "hero_legendary":
                heroRankPlate.color = legendaryColor;
                heroRankText.color = legendaryColor;
                heroRankText.text = LanguageManager.Instance.GetTextValue("Hero.Rank.hero_legendary");
                break;
        }

        // Appended after the switch because the switch overwrites the rank text; the suffix itself
        // is not localized.
        if (isHiddenButPossessed)
        {
            heroRankText.text += " (Not Released)";
        }

        // D3 pads the skin id to three digits, so skin 7 loads Thumbs/thumb_007_01; a missing
        // resource yields null and clears the sprite.
        heroThumbnail.sprite = Resources.Load<Sprite>("Thumbs/thumb_" + heroModel.skinID.ToString("D3") + "_01");

        // When false, the buttons and the alert keep their current state, as in the box-open
        // popup.
        if (shouldUpdateButtons)
        {
            RefreshButton();
        }
    }

    public void RefreshButton()
    {
        alert.gameObject.SetActive(referencedHero.isNew);

        // Being selected takes precedence over being possessed; a hero that is not owned gets the
        // not-available button.
        if (ServerNetworkManager.Instance.SelectedHero == referencedHero)
        {
            selectedButton.gameObject.SetActive(true);
            selectButton.gameObject.SetActive(false);
            notAvailButton.gameObject.SetActive(false);
        }
        else
        {
            if (referencedHero.isPossessed)
            {
                selectedButton.gameObject.SetActive(false);
                selectButton.gameObject.SetActive(true);
                notAvailButton.gameObject.SetActive(false);
            }
            else
            {
                selectedButton.gameObject.SetActive(false);
                selectButton.gameObject.SetActive(false);
                notAvailButton.gameObject.SetActive(true);
            }
        }
    }

    public void OnSelectButton()
    {
        // Forwards to the first UIPopupInventory found in the scene, which performs the selection.
        FindObjectOfType<UIPopupInventory>().OnSelectButton(referencedHero);
    }
}
