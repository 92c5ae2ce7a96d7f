/*
 * Fills the game detail view from the focused game item and keeps the like state in step with the
 * server. The home view calls SetTargetGameItem after it focuses an item. The like toggle's
 * handler then posts a like or an unlike for that item's game id, so an item must be set before
 * the toggle changes.
 */
using Assets._CyriRen.Scripts.Helper;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using MHLab.Patch.Core.Utilities;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FendaTia;

public class UIViewGameDetail : MonoBehaviour
{
    private const string LikeApi = "api/game/game/like";
    private const string UnLikeApi = "api/game/game/unlike";

    public TextMeshProUGUI size;
    public TextMeshProUGUI version;
    public Image mainImage;
    public Image gameLogo;
    public Image leftPanelBackground;
    public UIToggle likeToggle;

    public AllGameItem gameItem;

    public void SetTargetGameItem(AllGameItem gameItem)
    {
        this.gameItem = gameItem;
        this.likeToggle.isOn = gameItem.gameData.isLike;
        // The size comes from the item's launcher, which the home view initialises before calling
        // this method.
        this.size.text = $"Size: {FormatUtility.FormatSizeDecimal(gameItem.Launcher.GetBuildSize(), 2)}";
        Davinci.get()
            .load(gameItem.gameData.backgroundUrl)
            .into(mainImage)
            .setCached(true)
            .setFadeTime(0)
            .start();

        // Reads the first two slide entries, so the game data must list at least two slides.
        Davinci.get()
            .load(gameItem.gameData.slides[0])
            .into(gameLogo)
            .setCached(true)
            .setFadeTime(0)
            .start();

        Davinci.get()
            .load(gameItem.gameData.slides[1])
            .into(leftPanelBackground)
            .setCached(true)
            .setFadeTime(0)
            .start();
    }

    public void UnfocusItem()
    {
        // The null check lets this run when no item is focused.
        this.gameItem?.UnFocus();
        this.gameItem = null;
    }

    public void OnLikeToggleStateChanged(bool isOn)
    {
        UpdateLikeToggleStateOnServer(isOn).Forget();
    }
    private async UniTaskVoid UpdateLikeToggleStateOnServer(bool isOn)
    {
        var apiPath = isOn ? LikeApi : UnLikeApi;
        var para = new Dictionary<string, object>
        {
            {"gameId",gameItem.gameData.id},
        };
        var respond = await NetworkManager.SendPostRequest<RespondJTokenData>(apiPath, para);
        if (!respond.IsSuccess)
        {
            // If the request fails, the toggle is set back to its previous state.
            this.likeToggle.isOn = !isOn;
        }
    }
}
