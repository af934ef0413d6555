/*
 * A feed row that shows a single caller-supplied text, with no coloring or icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemNormalFeed : ListItemFeed
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private Text normalText;

    // PUBLIC METHOD
    public void SetFeed(string textToUse)
    {
        normalText.text = textToUse;
    }
}
