/*
 * Lists the player's heroes as ListItemHero rows built from ServerNetworkManager data. It also
 * shows the remaining box count and toggles alert dots for new heroes and unopened boxes.
 * OpenWithValues selects a tab and rebuilds the list. Selecting a hero goes through
 * OutgameController, and on success refreshes the alerts, the main view and every row's buttons.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UIPopupInventory : UIPopup
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private UITab uiTab;

    [SerializeField]
    private RectTransform listParentTransform;

    [SerializeField]
    private Transform listItemHeroPrefab;

    [SerializeField]
    private Text boxCountText;

    [SerializeField]
    private Transform alertForHeroTab;

    [SerializeField]
    private Transform alertForBoxTab;

    [SerializeField]
    private Transform alertForBoxButton;

    [SerializeField]
    private ScrollRect heroesRect;

    // PUBLIC METHOD

    public override void Open()
    {
        Debug.LogWarning("UIPopupAlert shouldn't be open without parameters");
    }

    public void OpenWithValues(int tabID)
    {
        base.Open();

        // Horizontal scrolling stays off while the popup scales in; OnOpen moves it back to the
        // start and turns it on again.
        this.heroesRect.horizontal = false;
        this.uiTab.OnTabButton(tabID);
        this.Refresh();
    }

    protected override void OnOpen()
    {
        this.heroesRect.horizontalNormalizedPosition = 0.0f;
        this.heroesRect.horizontal = true;
    }

    public override void Close()
    {
        base.Close();

        // These lines run even when base.Close ignores the call during an animation.
        this.heroesRect.horizontalNormalizedPosition = 0.0f;
        FindObjectOfType<UIViewOutgameMain>().Refresh();
    }

    public override void Refresh()
    {
		// Destroy takes effect at the end of the frame, but the rows are collected before new ones
		// are added, so only the old rows are removed.
		foreach (ListItemHero listItem in listParentTransform.GetComponentsInChildren<ListItemHero>())
		{
            Destroy(listItem.gameObject);
		}

        // The second OrderBy replaces the first as the primary key. Because LINQ ordering is
        // stable, possessed heroes come first and each group keeps the descending bonus-count
        // order. E.g. an owned hero with 1 bonus comes before an unowned one with 3.
        var sortedHeroes = ServerNetworkManager.Instance.HeroList.OrderByDescending(hero => hero.bonusList.Count).OrderBy(n => n.isPossessed == false);

		foreach (HeroModel heroModel in sortedHeroes) 
        {
            if (heroModel.isHidden == false)
            {
                Transform listItemTransform = Instantiate(listItemHeroPrefab);
                listItemTransform.GetComponent<ListItemHero>().UpdateEntity(heroModel, true, false);
                listItemTransform.SetParent(listParentTransform, false);
            }
            else
            {
                // Hidden heroes appear only when possessed, marked as not released.
                if (heroModel.isPossessed == true)
                {
                    Transform listItemTransform = Instantiate(listItemHeroPrefab);
                    listItemTransform.GetComponent<ListItemHero>().UpdateEntity(heroModel, true, true);
                    listItemTransform.SetParent(listParentTransform, false);
                }
            }
		}

        boxCountText.text = string.Format(LanguageManager.Instance.GetTextValue("UI.LeftBox"), ServerNetworkManager.Instance.Box);

        RefreshAlertInfo();
    }

    // PRIVATE METHOD

    private void RefreshAlertInfo()
    {
        alertForHeroTab.gameObject.SetActive(false);

        foreach (HeroModel heroModel in ServerNetworkManager.Instance.HeroList)
        {
            if (heroModel.isNew)
            {
                alertForHeroTab.gameObject.SetActive(true);
                break;
            }
        }

        // Both box alerts follow the same count and show for any count above zero.
        if (ServerNetworkManager.Instance.Box > 0)
        {
            alertForBoxTab.gameObject.SetActive(true);
            alertForBoxButton.gameObject.SetActive(true);
        }
        else
        {
            alertForBoxTab.gameObject.SetActive(false);
            alertForBoxButton.gameObject.SetActive(false);
        }
    }

    public void OnSelectButton(HeroModel selectedHero)
    {
        // The callback runs only on success; every row refreshes because the selection has moved
        // from one hero to another.
        FindObjectOfType<OutgameController>().SelectHero(selectedHero, delegate 
        {
            // Select success!
            selectedHero.isNew = false;
            RefreshAlertInfo();
            FindObjectOfType<UIViewOutgameMain>().RefreshCharacterInfo();

            foreach (ListItemHero listItem in listParentTransform.GetComponentsInChildren<ListItemHero>())
            {
                listItem.RefreshButton();
            }
        });
    }

    public void OnBoxOpenButton()
    {
        FindObjectOfType<OutgameController>().NormalBoxOpen();
    }
}
