using UnityEngine;
using System;
using System.Collections.Generic;
using SmartLocalization;

/// <summary>
/// Scene-level holder of the scene's canvases ("Loading Canvas", "Fade Canvas", "Popup Canvas"),
/// which it shows and hides by name, and opener of alerts. Every alert is a new UIPopupAlert made
/// from an alert prefab under the Popup Canvas, so alerts that arrive together stack, the newest
/// in front, instead of overwriting each other.
/// </summary>
public class UIManager : MonoBehaviour
{
    private static UIManager instance = null;
    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(UIManager)) as UIManager;
            }

            return instance;
        }
    }

    #region Inspector

    /// <summary>
    /// The scene's canvas objects, looked up by their names; kept here so they are found while
    /// inactive too.
    /// </summary>
    [SerializeField]
    private List<GameObject> canvases = new List<GameObject>();

    /// <summary>
    /// Alert with accept and cancel buttons.
    /// </summary>
    [SerializeField]
    private UIPopupAlert alertPrefab;

    /// <summary>
    /// Alert with the accept button only.
    /// </summary>
    [SerializeField]
    private UIPopupAlert alertWithoutCancelPrefab;

    #endregion

    private const string popupCanvasName = "Popup Canvas";

    #region Canvas

    public void ShowCanvas(string canvasName)
    {
        GameObject canvas = FindCanvas(canvasName);
        if (canvas != null)
        {
            canvas.SetActive(true);
        }
    }

    public void HideCanvas(string canvasName)
    {
        GameObject canvas = FindCanvas(canvasName);
        if (canvas != null)
        {
            canvas.SetActive(false);
        }
    }

    public bool IsCanvasShowing(string canvasName)
    {
        GameObject canvas = FindCanvas(canvasName);
        return canvas != null && canvas.activeSelf;
    }

    private GameObject FindCanvas(string canvasName)
    {
        return this.canvases.Find(n => n != null && n.name == canvasName);
    }

    #endregion

    #region Alert

    /// <summary>
    /// Opens an alert with accept and cancel buttons; each button runs its action, if any, and
    /// closes the alert.
    /// </summary>
    /// <param name="hideCovers">
    /// True: the Loading and Fade canvases are hidden first, so the alert can be seen and answered
    /// even when it arrives while the screen is covered (as the login failures do, before the
    /// lobby has faded in). False: the canvases stay as they are.
    /// </param>
    public void ShowAlert(string text, Action onAccept = null, Action onCancel = null, bool hideCovers = false)
    {
        OpenAlert(this.alertPrefab, text, onAccept, onCancel, hideCovers);
    }

    /// <summary>
    /// ShowAlert with the text of a localization key in the current language.
    /// </summary>
    public void ShowAlertLocalized(string key, Action onAccept = null, Action onCancel = null)
    {
        OpenAlert(this.alertPrefab, LanguageManager.Instance.GetTextValue(key), onAccept, onCancel, false);
    }

    /// <summary>
    /// Opens an alert that offers the accept button only. hideCovers as in ShowAlert.
    /// </summary>
    public void ShowAlertWithoutCancel(string text, Action onAccept, Action onCancel, bool hideCovers)
    {
        OpenAlert(this.alertWithoutCancelPrefab, text, onAccept, onCancel, hideCovers);
    }

    private void OpenAlert(UIPopupAlert prefab, string text, Action onAccept, Action onCancel, bool hideCovers)
    {
        GameObject popupCanvas = FindCanvas(popupCanvasName);

        if (hideCovers)
        {
            HideCanvas("Loading Canvas");
            HideCanvas("Fade Canvas");
        }

        // Popups find the Popup Canvas by name, which sees it only while it is active.
        popupCanvas.SetActive(true);

        UIPopupAlert alert = Instantiate(prefab);
        alert.transform.SetParent(popupCanvas.transform, false);

        alert.OpenWithValues(text, onAccept, onCancel);
    }

    #endregion
}
