/*
 * Base for popups that scale in and out over onOffTime seconds. Open spawns a dimming background,
 * and optionally a white card, on the Popup Canvas. It then activates the popup, plays its
 * AudioSource and animates, and OnOpen runs once the scale reaches full size. Close, from a button
 * or Escape, fades the background, shrinks the popup, destroys the background and deactivates the
 * popup. isOpening and isClosing keep the animations from overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopup : MonoBehaviour
{
    // PRIVATE
    private GameObject background;

    private GameObject whitecard;

    // PRIVATE INSPECTOR
    [SerializeField]
    private bool showWhitecard;

    private bool isOpening;

    private bool isClosing;

    private float onOffTime = 0.1f;

    // PUBLIC METHOD

    public virtual void Open()
    {
        AddBackground();

        gameObject.SetActive(true);
        GetComponent<AudioSource>().Play();

        if (showWhitecard)
        {
            AddWhitecard();
        }

        isOpening = true;
        StartCoroutine(RunPopupOpen());
    }

    protected virtual void OnOpen()
    {

    }

    public virtual void Refresh()
    {

    }

    // PRIVATE METHOD

    private void Update()
    {
        // Escape is ignored while the loading or fade canvas is showing, and Close itself also
        // ignores it during either animation.
        if (Input.GetKeyDown(KeyCode.Escape) && !isClosing && !UIManager.Instance.IsCanvasShowing("Loading Canvas") && !UIManager.Instance.IsCanvasShowing("Fade Canvas"))
        {
            Debug.Log("Closing: " + this.gameObject.name);
            this.Close();
        }
    }

    public virtual void Close()
    {
        // Requests made during the open or close animation are dropped rather than queued.
        if (isOpening || isClosing)
        {
            return;
        }

        GetComponent<AudioSource>().Play();
        isClosing = true;
        StartCoroutine(RunPopupClose());
    }

    private IEnumerator RunPopupOpen()
    {
        float passed = 0f;
        while (passed < onOffTime)
        {
            // The square root eases out: at 0.025 s of 0.1 the scale is already 0.5.
            transform.localScale = Vector3.Lerp(new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Mathf.Sqrt(passed / onOffTime));
            passed += Time.deltaTime;
            // Yielding any ordinary value waits one frame.
            yield return -1;
        }

        transform.localScale = new Vector3(1f, 1f, 1f);
        isOpening = false;
        OnOpen();
    }

    private IEnumerator RunPopupClose()
    {
        Image image = this.background.GetComponent<Image>();

        if (image != null)
        {
            image.CrossFadeAlpha(0f, onOffTime * 0.95f, false);
        }

        float passed = 0f;
        while (passed < onOffTime)
        {
            // Squaring eases in: halfway through, the scale is still 0.75.
            transform.localScale = Vector3.Lerp(new Vector3(1f, 1f, 1f), new Vector3(0f, 0f, 0f), Mathf.Pow((passed / onOffTime), 2));
            passed += Time.deltaTime;
            yield return -1;
        }

        transform.localScale = new Vector3(0f, 0f, 0f);
        Destroy(background);
        gameObject.SetActive(false);
        isClosing = false;
    }

    private void AddBackground()
    {
        background = Instantiate(Resources.Load<Transform>("Popup Back")).gameObject;
        GameObject popupCanvas = GameObject.Find("Popup Canvas");
        background.transform.SetParent(popupCanvas.transform, false);
        // Inserting at the popup's index pushes the popup one place up, so the background draws
        // behind it when both share the Popup Canvas.
        background.transform.SetSiblingIndex(transform.GetSiblingIndex());
    }

    private void AddWhitecard()
    {
        whitecard = Instantiate(Resources.Load<Transform>("Whitecard")).gameObject;
        GameObject popupCanvas = GameObject.Find("Popup Canvas");
        whitecard.transform.SetParent(popupCanvas.transform, false);
        whitecard.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
    }
}
