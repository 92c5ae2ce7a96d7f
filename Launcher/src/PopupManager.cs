/*
 * Shows launcher popups by name through the UI popup system. The loading popup is kept in a static
 * field so that a later HideLoading call can close it. The other popups are fetched, given their
 * data and shown. The confirm variants return a task that completes only after a button's event
 * has run, so callers can await the user's choice.
 */
using System;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Containers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class PopupManager
{
    /// <summary>
    /// Set by ShowLoading and cleared by HideLoading; null means no loading popup is tracked.
    /// </summary>
    private static UIPopup loadingPopup;

    public static void ShowLoading()
    {
        loadingPopup = UIPopup.Get("PopupLoading");
        loadingPopup.Show();
    }
    public static void HideLoading()
    {
        // The null check lets HideLoading run when nothing is shown, which happens when the login
        // view's timer fires after a deep link has already closed the popup.
        loadingPopup?.Hide();
        loadingPopup = null;
    }

    public static void ShowUninstallingPopup(string targetFolder)
    {
        var popup = UIPopup.Get("PopupUninstalling");

        popup.GetComponent<PopupUninstall>().SetTargetUninstallFolder(targetFolder);

        popup.Show();
    }

    public static void ShowNotEnoughSUIPopup()
    {
        var popup = UIPopup.Get("PopupNotEnoughSUI");

        // Passes the wallet address that the home view last saved from the profile request.
        popup.GetComponent<PopupNotEnoughSUI>().Init(Assets._CyriRen.Scripts.RemoteMemory.WalletId);

        popup.Show();
    }

    public static async UniTask ShowConfirmPopup(string title, string message, string firstButtonText, UnityAction firstButtonAction)
    {
        bool isWaitingForConfirm = true;

        UnityEvent eventsPopup = new UnityEvent();
        // This listener is added before the caller's action, so one click both ends the wait below
        // and runs the action.
        eventsPopup.AddListener(() => { isWaitingForConfirm = false; });
        if (firstButtonAction != null)
        {
            eventsPopup.AddListener(firstButtonAction);
        }

        var popup = UIPopup.Get("PopupConfirm")
            .SetTexts(title, message, firstButtonText)
            .SetEvents(eventsPopup);
        popup.Buttons[1].gameObject.SetActive(false);
        popup.Show();

        await UniTask.WaitUntil(() => !isWaitingForConfirm);
    }

    public static async UniTask ShowConfirmPopup(string title, string message, string firstButtonText, UnityAction firstButtonAction, string secondButtonText, UnityAction secondButtonAction)
    {
        bool isWaitingForConfirm = true;

        UnityEvent eventsPopup = new UnityEvent();
        eventsPopup.AddListener(() => { isWaitingForConfirm = false; });
        if (firstButtonAction != null)
        {
            eventsPopup.AddListener(firstButtonAction);
        }

        UnityEvent eventsPopup2 = new UnityEvent();
        // Both buttons clear the same flag, so the await ends on whichever button is clicked
        // first.
        eventsPopup2.AddListener(() => { isWaitingForConfirm = false; });
        if (secondButtonAction != null)
        {
            eventsPopup2.AddListener(secondButtonAction);
        }

        var popup = UIPopup.Get("PopupConfirm")
            .SetTexts(title, message, firstButtonText, secondButtonText)
            .SetEvents(eventsPopup, eventsPopup2);
        popup.Show();

        await UniTask.WaitUntil(() => !isWaitingForConfirm);
    }
}
