using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServer;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A back end stand-in on a free loopback port and a working folder, for one test.
public sealed class Harness : IDisposable
{
    public static readonly string Bin = FindBin(AppContext.BaseDirectory);
    static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

    public readonly string Api, Dir = Directory.CreateTempSubdirectory("pgl").FullName;
    readonly Backend backend;
    Proc launcher;

    public Harness() => backend = Backend.Start(Api = FreeUrl());

    public static string FreeUrl()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        return url;
    }

    static string FindBin(string dir) => File.Exists(Path.Combine(dir, "PGLauncher.slnx")) ? Path.Combine(dir, "bin") : FindBin(Path.GetDirectoryName(dir.TrimEnd('/')));

    public JToken Call(string path, object body = null, string token = null)
    {
        var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, Api + path);
        if (body != null) request.Content = new StringContent(JObject.FromObject(body).ToString());
        if (token != null) request.Headers.Add("Authorization", "Bearer " + token);
        var text = http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        return text.StartsWith("{") ? JObject.Parse(text) : text;
    }

    // The link that hands this account's tokens to the launcher.
    public string Link(string username, string password)
    {
        var data = Call("api/account/user-password/login-with-username-password", new { username, password })["data"];
        return $"gamelauncher://?token={data["token"]}&refreshToken={data["refreshToken"]}";
    }

    public string PortalLink() => (string)Call("sign-in?deeplink=gamelauncher://");

    public Proc Launch(params string[] args)
    {
        launcher?.Dispose();
        return launcher = new Proc(Path.Combine(Bin, "PG Launcher"), Dir, ["--api", Api, .. args]);
    }

    // Asks again, for 5 s at most, until done holds.
    public static void Eventually(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(50);
        Assert.True(done());
    }

    public void Dispose()
    {
        launcher?.Dispose();
        backend.Stop();
        Directory.Delete(Dir, true);
        // DeeplinkChecker counts any process of that name, one not yet reaped too.
        for (int i = 0; i < 200 && Process.GetProcessesByName("PG Launcher").Length > 0; i++) Thread.Sleep(50);
    }
}

// A program run with typed input; WaitFor finds each text after the one found before it.
public sealed class Proc : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    int mark;

    public Proc(string file, string dir, string[] args)
    {
        var info = new ProcessStartInfo(file) { WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true };
        foreach (var arg in args) info.ArgumentList.Add(arg);
        process = new Process { StartInfo = info };
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public Proc Send(params string[] lines)
    {
        foreach (var line in lines) process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
        return this;
    }

    public Proc WaitFor(params string[] texts)
    {
        foreach (var text in texts)
        {
            var deadline = DateTime.Now.AddSeconds(15);
            int at;
            while ((at = Output.IndexOf(text, mark, StringComparison.Ordinal)) < 0)
            {
                if (DateTime.Now > deadline) Assert.Fail($"missing after {mark}: {text}\n{Output}");
                Thread.Sleep(50);
            }
            mark = at + text.Length;
        }
        return this;
    }

    public string End()
    {
        process.StandardInput.Close();
        Assert.True(process.WaitForExit(15000), Output);
        process.WaitForExit();
        return Output;
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill(true);
        process.WaitForExit();
    }
}
