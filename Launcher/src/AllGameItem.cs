using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.UIManager.Components;
using MHLab.Patch.Core.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AllGameItem : MonoBehaviour
{
    public GameData gameData;
    public TextMeshProUGUI gameName;
    public Image icon;
    public UIButton openGameDetailButton;

    private CyriRenData launcherData;

    public GameLauncher Launcher { get; private set; }

    /// <summary>
    /// Every call makes a new GameLauncher, and its Init has to run again. The icon is cached by
    /// URL.
    /// </summary>
    public void SetData(GameData gameData)
    {
        this.gameData = gameData;
        Launcher = new GameLauncher(gameData.code);
        gameName.text = gameData.name;
        Davinci.get().load(gameData.icon).into(icon).setCached(true).start();
    }

    public void Focus(CyriRenData launcherData)
    {
        this.launcherData = launcherData;
        launcherData.currentGame = this;
    }

    /// <summary>
    /// This clears only when this item is still current, so unfocusing an older item leaves a newer
    /// one in place.
    /// </summary>
    public void UnFocus()
    {
        if (launcherData != null && launcherData.currentGame == this)
        {
            launcherData.currentGame = null;
        }
    }
}

// Installs of a game live in Game/<code> beside the launcher's data folder, where UIViewHome looks.
public class GameLauncher
{
    private readonly string code;
    private string buildPath;

    public GameLauncher(string code)
    {
        this.code = code;
    }

    /// <summary>
    /// Init must come before GetBuildSize; until then buildPath is null and DirectoryInfo throws.
    /// </summary>
    public UniTask Init()
    {
        buildPath = PathsManager.Combine(Directory.GetParent(Application.dataPath).FullName, "Game", code);
        return UniTask.Delay(0);
    }

    public long GetBuildSize()
    {
        var directory = new DirectoryInfo(buildPath);
        // A game that is not installed gives 0.
        return directory.Exists ? directory.EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
    }
}
