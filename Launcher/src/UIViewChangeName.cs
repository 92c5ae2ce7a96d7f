/*
 * Lets the player choose a name. The length is checked locally, then the name is sent to the
 * server, and on success the view switches to home.
 */
using Assets._CyriRen.Scripts.Helper;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Containers;
using TMPro;
using UnityEngine;
using FendaTia;

public class UIViewChangeName : MonoBehaviour
{
    [SerializeField]
    private GameObject topView;
    [SerializeField]
    private TextMeshProUGUI errorMessage;
    [SerializeField]
    private TMP_InputField username;

    private void OnEnable()
    {
        // The error text sits inside a parent panel, so the panel is what gets hidden or shown.
        errorMessage.transform.parent.gameObject.SetActive(false);
    }

    public void OnClickSubmitButton()
    {
        string message = "";
        // Lengths from 4 to 24 inclusive pass; a 3-character name shows the error and nothing is
        // sent.
        if (username.text.Length < 4 || username.text.Length > 24)
        {
            message = "Player name must be between 4 and 24 characters long";
        }
        if (!string.IsNullOrEmpty(message))
        {
            errorMessage.transform.parent.gameObject.SetActive(true);
            errorMessage.text = message;
        }
        else
        {
            errorMessage.transform.parent.gameObject.SetActive(false);
            UpdateName(username.text).Forget();
        }
    }

    private async UniTaskVoid UpdateName(string name)
    {
        var respondData = await ApiHelper.UpdateName(name);
        if (respondData.IsSuccess)
        {
            UIView.Hide(UIViewId.Launcher.ChangeName, true);
            UIView.Show(UIViewId.Launcher.Home, true);
            topView.SetActive(true);
        }
        else
        {
            errorMessage.transform.parent.gameObject.SetActive(true);
            // On failure the view stays open and shows the server's message.
            errorMessage.text = respondData.message;
        }
    }
}
