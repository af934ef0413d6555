/*
 * Switches between tab pages: OnTabButton shows only the content at the given index and recolors
 * the buttons so the chosen one stands out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITab : MonoBehaviour
{
	#region member var

    [SerializeField] private Color selectedColor;
    [SerializeField] private Color unSelecteedColor;
    [SerializeField] private List<TabButton> tabButtons;
    [SerializeField] private List<Transform> tabContents;

	#endregion

    [System.Serializable]
    public class TabButton
    {
        public Image background;
        public Text text;
        public Image icon;
    }

	#region public method

	/// <summary>
	/// buttonId must be a valid index in both lists. Every button is reset to a selectedColor
	/// background with white text and icon. The chosen one then gets an unSelecteedColor background
	/// with selectedColor text and icon.
	/// </summary>
	public void OnTabButton(int buttonId)
    {
        foreach (Transform item in tabContents)
        {
            item.gameObject.SetActive(false);
        }
        tabContents[buttonId].gameObject.SetActive(true);

        foreach (TabButton item in tabButtons)
        {
            item.background.color = selectedColor;
            item.text.color = Color.white;
            item.icon.color = Color.white;
        }

        tabButtons[buttonId].background.color = unSelecteedColor;
        tabButtons[buttonId].text.color = selectedColor;
        tabButtons[buttonId].icon.color = selectedColor;
    }

	#endregion
}
