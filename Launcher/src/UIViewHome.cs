/*
 * Builds the launcher home screen from the server's game list and the games installed on disk, and
 * shows the player's points. Each time the view is shown, the game list and the profile are
 * requested side by side. The first load creates one item per game under all games, a single
 * featured item under new games, and items for installed games under my games. Later loads only
 * refresh the existing all-games items by id and rebuild my games. Clicking any item initialises
 * its launcher, focuses the item and opens the detail view.
 */
using Assets._CyriRen.Scripts.Helper;
using Assets._CyriRen.Scripts;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Containers;
using MHLab.Patch.Core.IO;
using RSG;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FendaTia;

public class UIViewHome : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI launcherVersion;
    [SerializeField]
    private TextMeshProUGUI ic;
    [Header("My games")]
    [SerializeField]
    AllGameItem myGameItemPrefab;
    [SerializeField]
    private GameObject myGameGroup;
    [SerializeField]
    private Transform listMyGameContainer;

    [Header("New games")]
    [SerializeField]
    Transform listNewGameContainer;

    [Header("All games")]
    [SerializeField]
    AllGameItem allGameItemPrefab;
    [SerializeField]
    private GameObject allGameGroup;
    [SerializeField]
    private Transform listAllGameContainer;

    /// <summary>
    /// Filled by the first load that has game data; once the list is non-empty, later reloads take
    /// the refresh path.
    /// </summary>
    private List<AllGameItem> listAllGameItem;
    private List<AllGameItem> listMyGameItem;
    [SerializeField]
    private CyriRenData laucherData;
    /// <summary>
    /// Starts empty and keeps its last value when a list request fails.
    /// </summary>
    private List<GameData> listGameData = new List<GameData>();
    private void Awake()
    {
        listAllGameItem = new List<AllGameItem>();
        listMyGameItem = new List<AllGameItem>();

        launcherVersion.text = $"LAUNCHER V{Application.version}";
    }

    public void OnViewShow()
    {
        // Neither call waits for the other, so points and games can appear in either order.
        ReloadGameList().Forget();
        UpdateProfileData().Forget();
    }


    public async UniTaskVoid UpdateProfileData()
    {
        var respondData = await NetworkManager.SendGetRequest<RespondJTokenData>("api/account/user/current-profile");
        if (respondData.IsSuccess)
        {
            ic.text = $"{respondData.data.Value<long>("loyaltyPoint").ToKMB()} IC";
            // Saves the first wallet's address, which the not-enough popup later shows and copies.
            RemoteMemory.WalletId = respondData.data["userWallets"][0]["walletAddress"].ToString();
        }
    }

    void CreateMyGameList()
    {
        // Installed games are subfolders of a Game folder next to the application's data folder.
        // Each subfolder's name is taken as a game code.
        string targetDir = PathsManager.Combine(GetGamePath(), "Game");

        if (!Directory.Exists(targetDir))
        {
            // If that folder does not exist, the my-games group is left as it was.
            return;
        }
        string[] installedGameCodes = Directory.GetDirectories(targetDir);
        for (int i = 0; i < installedGameCodes.Length; i++)
        {
            DirectoryInfo d = new DirectoryInfo(installedGameCodes[i]);
            installedGameCodes[i] = d.Name;
        }

        myGameGroup.SetActive(!(installedGameCodes == null || installedGameCodes.Length == 0));

        if (installedGameCodes == null || installedGameCodes.Length == 0)
        {
            return;
        }

        // Old my-games items are destroyed before the list is rebuilt, so repeated reloads do not
        // stack duplicates.
        listMyGameItem.ForEach((i) =>
        {
            Destroy(i.gameObject);
        });
        listMyGameItem.Clear();
        listGameData.ForEach((gameData) =>
        {
            if (installedGameCodes.Contains(gameData.code))
            {
                var gameItem = Instantiate(myGameItemPrefab, listMyGameContainer);
                listMyGameItem.Add(gameItem);
                gameItem.SetData(gameData);
                gameItem.openGameDetailButton.onClickEvent.AddListener(async () =>
                {
                    // The all-games item of this game id; a game added by a reload has none.
                    await ShowGameDetailView(listAllGameItem.Find(item => item.gameData.id == gameData.id) ?? gameItem);
                });
            }
        });
    }

    protected string GetGamePath()
    {
        // In a standalone build, the parent of Application.dataPath is the folder that holds the
        // data folder.
        var curDir = Directory.GetParent(Application.dataPath).FullName;

        return FilesManager.SanitizePath(curDir);
    }

    private async UniTaskVoid ReloadGameList()
    {
        await GetListGameData();
        // A non-empty item list means the items already exist, so each one only gets fresh data
        // matched by id. A game that is new in the list gets no all-games item.
        if (listAllGameItem != null && listAllGameItem.Count > 0)
        {
            listAllGameItem.ForEach(gameItem =>
            {
                var data = listGameData.FirstOrDefault(gameData => gameData.id == gameItem.gameData.id);
                if (data != null)
                {
                    gameItem.SetData(data);
                }
            });
            CreateMyGameList();
            await UniTask.Delay(200);
            ForceRefreshLayout();
        }
        else
        {
            // First load: the all-games group is shown only when there is data, and one item is
            // created for each game.
            allGameGroup.SetActive(listGameData != null && listGameData.Count > 0);
            listGameData.ForEach(gameData =>
            {
                var gameItem = Instantiate(allGameItemPrefab, listAllGameContainer);
                listAllGameItem.Add(gameItem);
                gameItem.SetData(gameData);
                gameItem.openGameDetailButton.onClickEvent.AddListener(async () =>
                {
                    await ShowGameDetailView(gameItem);
                });
            });
            //show new game
            listGameData.ForEach(gameData =>
            {
                // Only the game with this code is featured under new games.
                if (gameData.code.Equals("copycat_killer"))
                {
                    AllGameItem gameItem = null;
                    // The featured item is created once and reused afterwards. Its old listeners
                    // are removed so that a click opens the detail view only once.
                    if (listNewGameContainer.childCount == 0)
                    {
                        gameItem = Instantiate(allGameItemPrefab, listNewGameContainer);
                    }
                    else
                    {
                        gameItem = listNewGameContainer.GetComponentInChildren<AllGameItem>();
                    }
                    gameItem.SetData(gameData);
                    gameItem.openGameDetailButton.onClickEvent.RemoveAllListeners();
                    gameItem.openGameDetailButton.onClickEvent.AddListener(async () =>
                    {
                        await ShowGameDetailView(gameItem);
                    });
                }
            });
            CreateMyGameList();
            ForceRefreshLayout();
        }
    }

    private async UniTask ShowGameDetailView(AllGameItem focusAllGameItem)
    {
        // The launcher is initialised before focusing, because the detail view reads the build
        // size from it.
        await focusAllGameItem.Launcher.Init();
        focusAllGameItem.Focus(laucherData);
        UIView.Hide(UIViewId.Launcher.Home);
        UIView.Show(UIViewId.Launcher.GameDetail);
        // Takes the first view registered under the game detail id.
        UIView.GetViews(UIViewId.Launcher.GameDetail).First().GetComponent<UIViewGameDetail>().SetTargetGameItem(focusAllGameItem);
    }

    private void MarkResetLayout()
    {
        var layouts = this.GetComponentsInChildren<LayoutGroup>();
        for (var i = layouts.Length - 1; i >= 0; i--)
            LayoutRebuilder.MarkLayoutForRebuild(layouts[i].GetComponent<RectTransform>());
    }
    private void ForceRefreshLayout()
    {
        var layouts = this.GetComponentsInChildren<LayoutGroup>();
        // GetComponentsInChildren lists children after their parents, so walking backwards
        // rebuilds inner layouts before the groups that hold them.
        for (var i = layouts.Length - 1; i >= 0; i--)
            LayoutRebuilder.ForceRebuildLayoutImmediate(layouts[i].GetComponent<RectTransform>());
    }

    async UniTask GetListGameData()
    {

        // The public list is loaded first, so signed-out players still see games.
        var respond = await NetworkManager.SendGetRequest<RespondData<List<GameData>>>("api/game/game/list-public-game");
        if (respond.IsSuccess)
        {
            listGameData = respond.data;
        }
        if (NetworkManager.instance.IsAuthenticated)
        {
            // When the player is signed in, the account's list replaces the public one and its
            // images are requested ahead of time.
            respond = await NetworkManager.SendGetRequest<RespondData<List<GameData>>>("api/game/game/list");
            if (respond.IsSuccess)
            {
                listGameData = respond.data;
                listGameData.ForEach(gamedata =>
                {
                    Davinci.get().load(gamedata.icon).start();
                    Davinci.get().load(gamedata.backgroundUrl).start();
                    foreach (var item in gamedata.slides)
                    {
                        Davinci.get().load(item).start();
                    }
                });
            }
        }
    }
    static string CCKGameData = "{\"id\":\"64b8a93e20c309b369711476\",\"code\":\"copycat_killer\",\"name\":\"Copycat Killer\",\"description\":\"Copycat Killer\",\"icon\":\"https://game-assets.example/Game_Background/copycat_killer_home.png\",\"version\":\"0.0.1\",\"slides\":[\"https://game-assets.example/Game_Background/copycat_killer_logo.png\",\"https://game-storage.example/user/000000000000000000000000/games/0000000000000\"],\"backgroundUrl\":\"https://game-assets.example/Game_Background/copycat_killer_detail.png\",\"totalLikes\":97299,\"totalUsers\":648657,\"isLike\":false}";
}
