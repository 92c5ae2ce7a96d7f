/*
 * Runs the launcher's startup login flow. Start hooks the ObscuredPrefs tamper event and launches
 * AutoLogin, which trades a stored refresh token for new tokens, then uses the current profile to
 * choose the change-name or Home view. A missing token or failed refresh ends on the Login view.
 * Logout, from a confirm popup or a failed refresh, clears PlayerPrefs first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.Storage;
using Cysharp.Threading.Tasks;
using FendaTia;

using Doozy.Runtime.UIManager.Containers;

using Assets._CyriRen.Scripts;
using Assets._CyriRen.Scripts.Helper;

public class UIViewMain : MonoBehaviour
{
    [SerializeField]
    private GameObject topView;

    private void Start()
    {
        ObscuredPrefs.NotGenuineDataDetected += NotGenuineDataDetected;

        AutoLogin().Forget();
    }

    public void SetTopViewActive(bool isActive)
    {
        topView.SetActive(isActive);
    }

    private void NotGenuineDataDetected()
    {
    }

    private async UniTaskVoid AutoLogin()
    {
        // Waits ten Update frames before reading the stored token or changing views.
        await UniTask.DelayFrame(10, PlayerLoopTiming.Update);

        string refreshToken = ObscuredPrefs.Get<string>("refreshToken");

        if (!string.IsNullOrEmpty(refreshToken))
        {
            Debug.Log("Refresh token found");

            string url = "api/account/auth/refresh-token";

            var data = new Dictionary<string, object>
            {
                { "token", refreshToken }
            };
            // A null respond or an unsuccessful one both count as a failed refresh and lead to
            // DoLogOut.
            var respond = await NetworkManager.SendPostRequest<RespondData<RefreshTokenData>>(url, data);

            if (respond != null && respond.IsSuccess)
            {
                // Stores the new refresh token for the next launch and sets the access token
                // before the profile request below is sent.
                ObscuredPrefs.Set("refreshToken", respond.data.refreshToken);

                NetworkManager.instance.SetToken(respond.data.token);

                var getCurrentProfileRequest = await ApiHelper.GetCurrentProfile();

                if (getCurrentProfileRequest.IsSuccess)
                    Debug.Log("Current name is " + getCurrentProfileRequest.data["username"].ToString());

                // Only a successful profile with an empty username goes to the name view; anything
                // else opens Home.
                if (getCurrentProfileRequest.IsSuccess && string.IsNullOrEmpty(getCurrentProfileRequest.data["username"].ToString()))
                {
                    UIView.Show(UIViewId.Launcher.ChangeName);
                }
                else
                {
                    SetTopViewActive(true);
                    UIView.Show(UIViewId.Launcher.Home);
                }
                // Returning skips the Login display below, which runs when no token is stored and
                // again after DoLogOut on a failed refresh.
                return;
            }
            else
            {
                DoLogOut();
            }
        }

        SetTopViewActive(false);
        UIView.Show(UIViewId.Launcher.Login);
    }

    public void OnClickLogoutButton()
    {
        // DoLogOut runs only on CONFIRM, because CANCEL has a null callback.
        PopupManager.ShowConfirmPopup(
            "Confirm",
            "Are you sure you want to log out",
            "CANCEL",
            null,
            "CONFIRM",
            DoLogOut).Forget();
    }

    private void DoLogOut()
    {
        // Removes every PlayerPrefs key, not only the refresh token.
        PlayerPrefs.DeleteAll();

        UIView.Hide(UIViewId.Launcher.Home);

        SetTopViewActive(false);
        UIView.Show(UIViewId.Launcher.Login);
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }
}
