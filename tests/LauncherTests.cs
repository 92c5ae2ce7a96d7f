using System.IO;
using System.Linq;
using Xunit;

// One test a job of the launcher, through the scenes and frame loop of its start.
public class LauncherTests
{
    [Fact]
    public void AutoSignInRenewsTheSavedTokenAndASpentOneSignsOut()
    {
        using var h = new Harness();
        h.Launch().WaitFor("view Login shown").End();
        h.Launch(h.PortalLink()).WaitFor("view ChangeName shown").End();
        // Snapshot of the prefs saved after the link sign-in, taken before the next launch renews
        // the refresh token in them.
        var prefs = File.ReadAllText(Path.Combine(h.Dir, "PlayerPrefs.json"));

        h.Launch().WaitFor("Refresh token found", "view ChangeName shown").End();
        // Writing the snapshot back restores a refresh token the launch above has already spent,
        // so the next launch must fall back to Login and clear the prefs to "{}".
        File.WriteAllText(Path.Combine(h.Dir, "PlayerPrefs.json"), prefs);
        var output = h.Launch().WaitFor("Refresh token found", "view Login shown").End();

        Assert.DoesNotContain("view ChangeName shown", output);
        Assert.Equal("{}", File.ReadAllText(Path.Combine(h.Dir, "PlayerPrefs.json")));
    }

    [Fact]
    public void PlayerNameKeepsItsBoundsAndShowsTheServersRefusal()
    {
        using var h = new Harness();
        // 3 and 25 characters fall outside the 4 to 24 bound, "gasplayer" passes the bound but the
        // server refuses it as taken, and "abcd" sits on the lower bound and is accepted.
        h.Launch(h.PortalLink()).WaitFor("view ChangeName shown")
            .Send("set UIViewChangeName.username abc", "click UIViewChangeName.OnClickSubmitButton", "look")
            .WaitFor("Error: Player name must be between 4 and 24 characters long")
            .Send("set UIViewChangeName.username " + new string('x', 25), "click UIViewChangeName.OnClickSubmitButton", "look")
            .WaitFor("Error: Player name must be between 4 and 24 characters long")
            .Send("set UIViewChangeName.username gasplayer", "click UIViewChangeName.OnClickSubmitButton", "wait 900", "look")
            .WaitFor("Error: Player name is already taken")
            .Send("set UIViewChangeName.username abcd", "click UIViewChangeName.OnClickSubmitButton", "wait 900", "look")
            .WaitFor("view ChangeName hidden", "view Home shown", "TopView", "Home (view)");
    }

    [Fact]
    public void HomeListsTheGamesAndTheProfile()
    {
        using var h = new Harness();
        // An installed folder for copycat_killer is what puts it under MyGames.
        Directory.CreateDirectory(Path.Combine(h.Dir, "Game", "copycat_killer"));
        h.Launch(h.Link("gasplayer", "secret12")).WaitFor("view Home shown").Send("wait 900", "look")
            .WaitFor("NewGames", "Name: Copycat Killer", "AllGames", "Name: Copycat Killer", "Name: Star Miner", "Name: Tiny Racer",
                "MyGames", "Name: Copycat Killer", $"Icon: [{h.Api}assets/copycat_killer_home.png]", "IC: 120K IC");
        // With nothing listening at the API URL, Home must still show and no exception may reach
        // the output.
        Assert.DoesNotContain("exception", h.Launch("--api", Harness.FreeUrl(), "gamelauncher://?token=a&refreshToken=b").WaitFor("view Home shown").Send("wait 900").End());
    }

    [Fact]
    public void GameDetailShowsTheSizeAndPicturesOfTheFocusedGame()
    {
        using var h = new Harness();
        // 1,500,000 bytes must read 1.50 MB, so the size divides by 1,000,000; dividing by
        // 1,048,576 would give 1.43.
        File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(h.Dir, "Game", "copycat_killer")).FullName, "data"), new byte[1500000]);
        h.Launch(h.Link("gasplayer", "secret12")).WaitFor("view Home shown")
            .Send("wait 900", "click AllGameItem[0].openGameDetailButton", "wait 300", "look")
            .WaitFor("view Home hidden", "view GameDetail shown", "Like: off", "Size: Size: 1.50 MB",
                $"Main: [{h.Api}assets/copycat_killer_detail.png]", $"Logo: [{h.Api}assets/copycat_killer_logo.png]",
                $"LeftPanel: [{h.Api}assets/copycat_killer_panel.png]");
    }

    [Fact]
    public void LikeIsSentToTheServerAndARefusalFlipsTheToggleBack()
    {
        using var h = new Harness();
        var link = h.Link("gasplayer", "secret12");
        var token = link.Split('=', '&')[1];
        var game = h.Launch(link).WaitFor("view Home shown")
            .Send("wait 900", "click AllGameItem[1].openGameDetailButton", "wait 300", "click UIViewGameDetail.likeToggle", "look")
            .WaitFor("Like: on");
        // The like reaches the server after the toggle has already changed, so the count is
        // polled.
        Harness.Eventually(() => (int)h.Call("api/game/game/list", token: token)["data"][0]["totalLikes"] == 97300);

        // Unliking behind the launcher's back makes its own unlike get refused, so the toggle must
        // flip back to on and the count stay at 97299.
        h.Call("api/game/game/unlike", new { gameId = "64b8a93e20c309b369711476" }, token);
        game.Send("click UIViewGameDetail.likeToggle", "wait 900", "look").WaitFor("Like: on");
        Assert.Equal(97299, (int)h.Call("api/game/game/list", token: token)["data"][0]["totalLikes"]);
    }

    [Fact]
    public void LogOutAsksFirstAndTheOneButtonConfirmHidesTheSecondButton()
    {
        using var h = new Harness();
        var output = h.Launch(h.Link("gasplayer", "secret12")).WaitFor("view Home shown")
            .Send("click UIViewMain.OnClickLogoutButton", "popup CANCEL")
            .WaitFor("popup PopupConfirm shown: Confirm | Are you sure you want to log out | CANCEL | CONFIRM", "popup PopupConfirm hidden")
            .Send("click UIViewMain.OnClickLogoutButton", "popup CONFIRM")
            .WaitFor("popup PopupConfirm hidden", "view Home hidden", "view Login shown")
            .Send("click UIViewMain.OpenUrl [\"https://example.com/help\"]", "click PopupManager.ShowConfirmPopup [\"Note\",\"Saved\",\"OK\",null]", "popup OK")
            .WaitFor("open url: https://example.com/help", "popup PopupConfirm shown: Note | Saved | OK\n", "popup PopupConfirm hidden").End();

        // Home is hidden exactly once, so the cancelled logout left it in place.
        Assert.Single(output.Split("view Home hidden")[1..]);
        Assert.Equal("{}", File.ReadAllText(Path.Combine(h.Dir, "PlayerPrefs.json")));
    }

    [Fact]
    public void ClaimingAStorageItemAddsItsPointsAndWithoutGasShowsTheWallet()
    {
        using var h = new Harness();
        // 1500 points show as 1.5K and raise the profile from 120K to 121500.
        h.Launch(h.Link("gasplayer", "secret12")).WaitFor("view Home shown")
            .Send("click UnClaimStorageItem.Init [{\"id\":\"item1\",\"type\":\"play_bit\",\"loyaltyPoint\":1500}]", "look", "click UnClaimStorageItem.OnClaimButtonClick", "popup CONFIRM")
            .WaitFor("Icon: [play_bit]", "Quantity: 1.5K", "Are you sure you want to claim 1.5K PlayBits. Claiming this amount will cost Sui?", "popup PopupConfirm hidden");
        var token = h.Link("gasplayer", "secret12").Split('=', '&')[1];
        Harness.Eventually(() => (long)h.Call("api/account/user/current-profile", token: token)["data"]["loyaltyPoint"] == 121500);

        // This new account has no SUI for gas, so its claim must end in the popup that shows and
        // copies the wallet address.
        h.Call("api/account/user-password/create-by-username", new { username = "nogas", password = "pw", confirmPassword = "pw" });
        // Drops gasplayer's saved tokens before signing in as nogas.
        File.Delete(Path.Combine(h.Dir, "PlayerPrefs.json"));
        h.Launch(h.Link("nogas", "pw")).WaitFor("view Home shown")
            .Send("wait 900", "click UnClaimStorageItem.Init [{\"id\":\"item2\",\"type\":\"infinity_credit\",\"loyaltyPoint\":2500000}]",
                "click UnClaimStorageItem.OnClaimButtonClick", "popup CONFIRM", "wait 900", "click PopupNotEnoughSUI.OnClickCopyButton")
            .WaitFor("claim 2.5M Infinity Credits", "popup PopupNotEnoughSUI shown: Not enough SUI | 0x", "clipboard: 0x");
    }

    [Fact]
    public void UninstallBarFollowsTheFolderEmptying()
    {
        using var h = new Harness();
        var folder = Directory.CreateDirectory(Path.Combine(h.Dir, "Game", "old")).FullName;
        File.WriteAllBytes(Path.Combine(folder, "a"), new byte[1000]);
        File.WriteAllBytes(Path.Combine(folder, "b"), new byte[1000]);
        // Two files of 1000 bytes each, so deleting one must move the bar to 0.50.
        var game = h.Launch().Send("click PopupManager.ShowUninstallingPopup [\"Game/old\"]", "wait 1500", "look")
            .WaitFor("popup PopupUninstalling shown", "Progress: [] 0.00", "Label: Uninstalling.\n");
        File.Delete(Path.Combine(folder, "a"));
        game.Send("wait 1000", "look").WaitFor("Progress: [] 0.50", "Label: Uninstalling..");
        // Removing the folder itself is what closes the popup.
        Directory.Delete(folder, true);
        game.WaitFor("popup PopupUninstalling hidden");
    }

    [Fact]
    public void DeveloperSignInCreatesSignsInAndKeepsTheRenewedToken()
    {
        using var h = new Harness();
        // dev1 does not exist yet, so the first login fails and creating the account signs in and
        // loads Test.
        h.Launch().Send("scene Login", "click LoginBypass.OnClickGetToken", "set LoginBypass.usernameInputField dev1", "set LoginBypass.passwordInputField pw",
                "click LoginBypass.OnClickLoginButton", "wait 900", "look",
                "set LoginBypass.confirmPasswordInputField pw", "click LoginBypass.OnClickCreateAccount", "wait 900")
            .WaitFor("options container added: SROptions", "SRDebugger initialised", $"open url: {h.Api}sign-in?deeplink=gamelauncher://",
                "Error: Wrong username or password", "scene Test loaded")
            .Send("click SROptions.OnPropertyChanged [\"Speed\"]").WaitFor("option changed: Speed").End();

        // Each later launch must reach Test on its own, using the token renewed by the launch
        // before it.
        h.Launch().Send("scene Login", "wait 900").WaitFor("scene Test loaded").End();
        h.Launch().Send("scene Login", "wait 900").WaitFor("scene Test loaded").End();
    }

    [Fact]
    public void TestScenesLogLoadAddAndQuit()
    {
        using var h = new Harness();
        var output = h.Launch().Send("scene Test", "click TestAddItemDynamic.AddItem [2]", "click TestScreen.ChangeScreenResolution", "wait 900", "look", "click Test.Restart", "look")
            .WaitFor("14:37 07/12/2023", "resolution 500x400 windowed", "resolution 800x600 windowed", "Text: Item", "Text: Item",
                $"SimpleImage: [{h.Api}assets/copycat_killer_logo.png]", $"Image1: [{h.Api}assets/copycat_killer_home.png]", "Image2: [error]").End();
        Assert.Contains("error: Davinci", output);
        // The look after Test.Restart must print no SimpleImage.
        Assert.Single(output.Split("SimpleImage")[1..]);
    }
}
