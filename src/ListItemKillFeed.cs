/*
 * Shows one kill-feed row: killer and victim names colored by their relation to the local player,
 * plus an icon for the attack method. The icon is picked from a sprite list assigned in the
 * inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListItemKillFeed : ListItemFeed
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private Text killerText;

    [SerializeField]
    private Image methodImage;

    [SerializeField]
    private Text victimText;

    [SerializeField]
    private Color myColor;

    [SerializeField]
    private Color allyColor;

    [SerializeField]
    private Color enemyColor;

    [SerializeField]
    private List<Sprite> killMethodImageList;

    // PUBLIC METHOD
    public void SetFeed(string killerName, string victimName, AttackMethod attackMethod, bool isKillerMine, bool isKillerAlly, bool isVictimMine, bool isVictimAlly)
    {
        killerText.text = killerName;

        // Mine beats ally, and a name that is neither gets enemyColor; the victim below follows
        // the same order on its own.
        if (isKillerMine)
        {
            killerText.color = myColor;
        }
        else if (isKillerAlly)
        {
            killerText.color = allyColor;
        }
        else
        {
            killerText.color = enemyColor;
        }

        victimText.text = victimName;

        if (isVictimMine)
        {
            victimText.color = myColor;
        }
        else if (isVictimAlly)
        {
            victimText.color = allyColor;
        }
        else
        {
            victimText.color = enemyColor;
        }

        // Fixed indices tie the list order to methods: TURRET 4, MINE 3, EXPLOSION 2, FALL 1 and
        // everything else 0. The list therefore needs at least five sprites.
        if (attackMethod == AttackMethod.TURRET)
        {
            methodImage.sprite = killMethodImageList[4];
        }
        else if (attackMethod == AttackMethod.MINE)
        {
            methodImage.sprite = killMethodImageList[3];
        }
        else if (attackMethod == AttackMethod.EXPLOSION)
        {
            methodImage.sprite = killMethodImageList[2];
        }
        else if (attackMethod == AttackMethod.FALL)
        {
            methodImage.sprite = killMethodImageList[1];
        }
        else
        {
            methodImage.sprite = killMethodImageList[0];
        }
    }
}
