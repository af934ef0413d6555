/*
 * Shows one scoreboard row of name, score, kills, deaths and assists, tinting every text with the
 * color for the local player, an ally or an enemy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemKDA : MonoBehaviour
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text killsText;

    [SerializeField]
    private Text deathText;

    [SerializeField]
    private Text assistsText;

    [SerializeField]
    private Color myColor;

    [SerializeField]
    private Color allyColor;

    [SerializeField]
    private Color enemyColor;

    // PUBLIC METHOD
    public void HideValues()
    {
        // Makes the texts fully transparent without clearing them; the next UpdateEntity restores
        // a visible color.
        nameText.color = new Color(0, 0, 0, 0);
        scoreText.color = new Color(0, 0, 0, 0);
        killsText.color = new Color(0, 0, 0, 0);
        deathText.color = new Color(0, 0, 0, 0);
        assistsText.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Numbers use the default ToString, so no grouping separators are added.
    /// </summary>
    public void UpdateEntity(string name, int score, int kills, int deaths, int assists, bool isMine, bool isEnemy)
    {
        nameText.text = name;
        scoreText.text = score.ToString();
        killsText.text = kills.ToString();
        deathText.text = deaths.ToString();
        assistsText.text = assists.ToString();

        // isMine wins over isEnemy, so the local player's row is always in myColor.
        if (isMine)
        {
            nameText.color = myColor;
            scoreText.color = myColor;
            killsText.color = myColor;
            deathText.color = myColor;
            assistsText.color = myColor;
        }
        else
        {
            if (isEnemy)
            {
                nameText.color = enemyColor;
                scoreText.color = enemyColor;
                killsText.color = enemyColor;
                deathText.color = enemyColor;
                assistsText.color = enemyColor;
            }
            else
            {
                nameText.color = allyColor;
                scoreText.color = allyColor;
                killsText.color = allyColor;
                deathText.color = allyColor;
                assistsText.color = allyColor;
            }
        }
    }
}
