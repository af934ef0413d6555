/*
 * A confirmation popup that opens only through OpenWithValues. It shows a message and runs an
 * optional accept or cancel callback before closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupAlert : UIPopup
{
    // PRIVATE INSPECTOR
    [SerializeField]
    private Text contentText;

    // PRIVATE
    private Action OnAcceptAction;

    private Action OnCancelAction;

    // PUBLIC METHOD

    public override void Open()
    {
        Debug.LogWarning("UIPopupAlert shouldn't be open without parameters");
    }

    public void OpenWithValues(string textToUse, Action OnAccept, Action OnCancel)
    {
        base.Open();
        contentText.text = textToUse;

        // Each open replaces both callbacks; a null callback means the button only closes the
        // popup.
        OnAcceptAction = OnAccept;
        OnCancelAction = OnCancel;
    }

    public void OnAcceptButton()
    {
        if (OnAcceptAction != null)
        {
            // The callback runs before Close, so it sees the popup still open.
            OnAcceptAction();
        }

        base.Close();
    }

    public void OnCancelButton()
    {
        if (OnCancelAction != null)
        {
            OnCancelAction();
        }

        base.Close();
    }
}
