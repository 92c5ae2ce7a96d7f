using System.IO;
using Xunit;

public class DeeplinkCheckerTests
{
    // A copy of DeeplinkChecker beside a PG Launcher.exe that records the argument it receives.
    [Fact]
    public void ChecksItsArgumentStartsTheLauncherWithTheQuotedLinkOrSharesIt()
    {
        using var h = new Harness();
        foreach (var file in new[] { "DeeplinkChecker", "DeeplinkChecker.dll", "DeeplinkChecker.runtimeconfig.json" })
            File.Copy(Path.Combine(Harness.Bin, file), Path.Combine(h.Dir, file));
        File.WriteAllText(Path.Combine(h.Dir, "PG Launcher.exe"), "#!/bin/sh\nprintf '%s' \"$1\" > \"$(dirname \"$0\")/received\"\n");
        File.SetUnixFileMode(Path.Combine(h.Dir, "PG Launcher.exe"), (UnixFileMode)0b111_101_101);
        var checker = Path.Combine(h.Dir, "DeeplinkChecker");

        Assert.Contains("No argment set.", new Proc(checker, h.Dir, []).End());

        var link = "gamelauncher://?token=a\"b\\\"c d&refreshToken=e\\\\";
        Assert.Contains("Launch new instance", new Proc(checker, h.Dir, [link]).End());
        var received = Path.Combine(h.Dir, "received");
        Harness.Eventually(() => File.Exists(received) && File.ReadAllText(received) == link);

        File.Copy("/bin/sleep", Path.Combine(h.Dir, "PG Launcher"));
        using var running = new Proc(Path.Combine(h.Dir, "PG Launcher"), h.Dir, ["30"]);
        Assert.Contains("Write data to file", new Proc(checker, h.Dir, ["gamelauncher://?x=1"]).End());
        Assert.Equal("gamelauncher://?x=1", File.ReadAllText(Path.Combine(h.Dir, "ShareLink.txt")));
    }

    // The installed layout: the link starts the launcher, or reaches the one that runs.
    [Fact]
    public void WalletSignInThroughTheLinkThatDeeplinkCheckerHandsOn()
    {
        using var h = new Harness();
        var checker = Path.Combine(Harness.Bin, "DeeplinkChecker");
        var game = h.Launch().WaitFor("view Login shown").Send("click UIViewLogin.OnConnectWalletButtonClicked")
            .WaitFor("popup PopupLoading shown", "open url: https://launcher-portal.example/sign-in?deeplink=gamelauncher://");
        Assert.Contains("Write data to file", new Proc(checker, h.Dir, ["gamelauncher://?token=only"]).End());
        game.WaitFor("popup PopupLoading hidden").Send("click UIViewLogin.OnConnectWalletButtonClicked").WaitFor("popup PopupLoading shown");
        Assert.Contains("Write data to file", new Proc(checker, h.Dir, [h.PortalLink()]).End());
        game.WaitFor("popup PopupLoading hidden", "view Login hidden", "view ChangeName shown").End();

        // Started by DeeplinkChecker, the launcher has no --api: the link is handled all the same.
        var started = new Proc(checker, h.Dir, [h.PortalLink()]);
        started.Send("wait 1500", "quit");
        Assert.Contains("view Login hidden", started.End());
    }
}
