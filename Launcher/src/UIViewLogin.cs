/*
 * Handles sign-in. The connect button shows a loading popup and opens the sign-in portal in a
 * browser, and the portal returns through a deep link that carries the tokens. After the tokens
 * are saved, the profile decides whether the player must choose a name or goes straight to home.
 */
using Assets._CyriRen.Scripts.Helper;
using CodeStage.AntiCheat.Storage;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Containers;
using ImaginationOverflow.UniversalDeepLinking;
using System;
using UnityEngine;
using FendaTia;

public class UIViewLogin : MonoBehaviour
{
    string loginPortalUrl = "https://launcher-portal.example/sign-in?deeplink=gamelauncher://";

    private void Start()
    {
        // Deep links are handled only after this view has started.
        DeepLinkManager.Instance.LinkActivated += OnReceiveDeepLink;
    }

    public void OnConnectWalletButtonClicked()
    {
        PopupManager.ShowLoading();
        Application.OpenURL(loginPortalUrl);
        // Closes the loading popup after two minutes if no deep link arrives.
        AutoHideLoading().Forget();
    }

    private async UniTaskVoid AutoHideLoading()
    {
        await UniTask.Delay(TimeSpan.FromMinutes(2));
        PopupManager.HideLoading();
    }

    public void OnReceiveDeepLink(LinkActivation linkActivation)
    {
        // Both tokens must be present; otherwise the loading popup just closes.
        if (linkActivation.QueryString.ContainsKey("token") && linkActivation.QueryString.ContainsKey("refreshToken"))
        {
            ObscuredPrefs.Set("refreshToken", linkActivation.QueryString["refreshToken"]);
            NetworkManager.instance.SetToken(linkActivation.QueryString["token"]);
            CheckToShowChangeNameView().Forget();
        }

        PopupManager.HideLoading();
    }

    private async UniTaskVoid CheckToShowChangeNameView()
    {
        var respondData = await ApiHelper.GetCurrentProfile();
        if (respondData.IsSuccess && string.IsNullOrEmpty(respondData.data["username"].ToString()))
        {
            UIView.Hide(UIViewId.Launcher.Login);
            UIView.Show(UIViewId.Launcher.ChangeName, true);
        }
        else
        {
            // A failed profile request also leads to home.
            UIView.Hide(UIViewId.Launcher.Login);
            UIView.Show(UIViewId.Launcher.Home, true);
        }
    }
}
