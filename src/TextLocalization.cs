using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;


/// <summary>
/// A component that enforces the localization reference when changing scenes
/// or if the localized text is on an object that is disabled when the level is loaded.
/// </summary>
public class TextLocalization : MonoBehaviour
{
    public string key;

    private Text text;

    // Use this for initialization
    void Start()
    {
        text = GetComponent<Text>();
        // A missing key or Text component leaves the text unchanged; the value is applied only
        // once, at Start.
        if (string.IsNullOrEmpty(key) || text == null)
        {
            return;
        }

        text.text = LanguageManager.Instance.GetTextValue(key);
    }
}
