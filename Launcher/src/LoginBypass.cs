using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Common;
using UnityEngine;
using TMPro;
using FendaTia;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.Storage;
using Newtonsoft.Json.Linq;

public class LoginBypass : MonoBehaviour
{
    [SerializeField]
    private string gameId;

    [SerializeField]
    private string loginWebPortal;

    [SerializeField]
    private string afterLoginSceneName;

    [SerializeField]
    private TMP_InputField nameInputField;

    [SerializeField]
    private TMP_InputField emailInputField;

    [SerializeField]
    private TMP_InputField usernameInputField;

    [SerializeField]
    private TMP_InputField passwordInputField;

    [SerializeField]
    private TMP_InputField confirmPasswordInputField;

    [SerializeField]
    private TextMeshProUGUI errorLabel;

    private void Start()
    {
        SRDebug.Init();
        errorLabel.gameObject.SetActive(false);
        // An empty saved token skips auto-login and leaves the form for a manual sign-in.
        var refreshToken = PlayerPrefs.GetString("RefreshToken", "");
        if (!string.IsNullOrEmpty(refreshToken))
        {
            // Forget starts the refresh without awaiting it; a failure only shows the status code
            // and message in errorLabel.
            TryLogin(refreshToken).Forget();
        }
    }

    private async UniTaskVoid TryLogin(string token)
    {
        var param = new Dictionary<string, object>
        {
            { "token", token }
        };
        var response = await NetworkManager.SendPostRequest<RespondData<RefreshTokenData>>("api/account/auth/refresh-token", param, 3);
        if (response.IsSuccess)
        {
            errorLabel.gameObject.SetActive(false);
            PlayerPrefs.SetString("RefreshToken", response.data.refreshToken);
            // The token is set before the scene loads so requests from the next scene can use it.
            NetworkManager.instance.SetToken(response.data.token);
            SceneManager.LoadScene(afterLoginSceneName);
        }
        else
        {
            errorLabel.gameObject.SetActive(true);
            errorLabel.text = response.status_code + ": " + response.message;
        }
    }


    public void OnClickCreateAccount()
    {
        UniTask.Action(async () =>
        {
            var param = new Dictionary<string, object>
            {
                { "username", usernameInputField.text},
                { "password", passwordInputField.text},
                { "confirmPassword", confirmPasswordInputField.text},
                { "name", nameInputField.text},
                { "email", emailInputField.text},
            };
            var response = await NetworkManager.SendPostRequest<RespondJTokenData>("api/account/user-password/create-by-username", param, 3);
            // Called on success too; an empty message hides the label instead of showing a blank
            // error.
            ShowErrorMessage(response.message);

            if (response.IsSuccess)
            {
                // After creation, signs in again with the same field values instead of reading
                // tokens from the creation response.
                await LoginWithUsernamePassword(usernameInputField.text, passwordInputField.text);
            }
        }).Invoke();
    }

    public void OnClickLoginButton()
    {
        UniTask.Action(async () =>
        {
            await LoginWithUsernamePassword(usernameInputField.text, passwordInputField.text);
        }).Invoke();
    }

    private async UniTask LoginWithUsernamePassword(string username, string password)
    {
        var param = new Dictionary<string, object>
        {
            { "username", username},
            { "password", password}
        };
        var response = await NetworkManager.SendPostRequest<RespondJTokenData>("api/account/user-password/login-with-username-password", param, 3);
        ShowErrorMessage(response.message);

        if (response.IsSuccess)
        {
            // Saved so the next Start can sign in with the refresh token, without asking for the
            // password.
            PlayerPrefs.SetString("RefreshToken", response.data["refreshToken"].ToString());
            NetworkManager.instance.SetToken(response.data["token"].ToString());
            SceneManager.LoadScene(afterLoginSceneName);
        }
    }

    private void ShowErrorMessage(string message)
    {
        // The label is visible only while there is a message to show.
        errorLabel.gameObject.SetActive(!string.IsNullOrEmpty(message));
        errorLabel.text = message;
    }

    public void OnClickGetToken()
    {
        Application.OpenURL(loginWebPortal);
    }
}
