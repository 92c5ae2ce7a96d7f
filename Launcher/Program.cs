// The start: it does the Unity player's part and no more. It builds in code the scenes that the
// editor would hold (art is blank), runs the [RuntimeInitializeOnLoadMethod] methods and a frame loop
// on one thread, and takes typed commands in place of clicks and typing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using FendaTia;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Members includes NonPublic, so Find and Add reach the private serialized fields and methods that
/// the editor would fill in or wire up.
/// </summary>
public static class Program
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The reader thread adds lines here and the frame loop takes them. When stdin ends,
    /// CompleteAdding lets the loop stop once every line has been taken.
    /// </summary>
    static readonly BlockingCollection<string> input = new BlockingCollection<string>();
    static bool quit;

    public static void Main(string[] args)
    {
        // The loop stops one short of the end, so a trailing "--api" with no value is ignored.
        // This runs before any scene is built, so scene URLs use the given address.
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--api") NetworkManager.apiUrl = args[i + 1];
        }
        // The context is set before any scene or start method runs. Every await then resumes
        // through RunPending on this one thread.
        var frames = new FrameContext();
        SynchronizationContext.SetSynchronizationContext(frames);
        Application.quitting += () => quit = true;
        // The loader is hooked up before the first load, so SceneManager.LoadScene from game code
        // goes through Load.
        SceneManager.sceneLoader = Load;
        Load("Launcher");
        // The Launcher scene already exists here, so these methods can find its objects. Only this
        // assembly is scanned. Invoke gets no target and no arguments, so an attributed method
        // must be static and parameterless or the start throws.
        foreach (var method in typeof(Program).Assembly.GetTypes().SelectMany(t => t.GetMethods(Members))
            .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
        {
            method.Invoke(null, null);
        }

        // The thread is a background thread, so a blocked ReadLine does not keep the process alive
        // after quit.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        // MinValue lets the first command run at once.
        var resumeAt = DateTime.MinValue;
        while (!quit)
        {
            frames.RunPending();
            // During a "wait", frames keep running pending continuations, but no new command is
            // taken.
            if (DateTime.Now >= resumeAt)
            {
                // At most one command runs per frame.
                if (input.TryTake(out var line)) resumeAt = DateTime.Now.AddMilliseconds(Run(line.Trim()));
                else if (input.IsCompleted) break;
            }
            // 1000 / 60 is 16 ms in integer math, so a frame takes 16 ms plus its work.
            Thread.Sleep(1000 / 60);
        }
    }

    class FrameContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

        public void RunPending()
        {
            // Count is read once, so callbacks posted during this pass wait for the next frame. A
            // continuation that posts again cannot hold the loop. A throwing callback is logged
            // and the rest still run.
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
            {
                try
                {
                    item.Item1(item.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    // Returns how many milliseconds to wait before the next command.
    static int Run(string line)
    {
        // The limit of 3 keeps spaces in the value: "set A.b hello world" puts "hello world" into
        // the field. A missing path throws and is reported below.
        var parts = line.Split(' ', 3);
        try
        {
            switch (parts[0])
            {
                case "set":
                    var (target, member) = Find(parts[1]);
                    ((TMP_InputField)Value(target, member)).text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "click":
                    Click(parts[1], parts.Length > 2 ? parts[2] : "[]");
                    break;
                case "popup":
                    // This is everything after "popup ", spaces included. It must equal the button
                    // label exactly.
                    var label = line.Substring(6);
                    // This takes the last root that holds a UIPopup; only active buttons are
                    // matched.
                    var popup = SceneManager.roots.Select(r => r.GetComponent<UIPopup>()).Last(p => p != null);
                    popup.Buttons.First(b => b.gameObject.activeSelf && b.label.text == label).onClickEvent.Invoke();
                    break;
                case "look":
                    SceneManager.roots.ForEach(r => Look(r, ""));
                    break;
                case "scene":
                    SceneManager.LoadScene(parts[1]);
                    break;
                case "wait":
                    // A number that does not parse throws and is reported, and the next command
                    // then runs with no delay.
                    return int.Parse(parts[1]);
                case "quit":
                    quit = true;
                    break;
            }
        }
        catch (Exception e)
        {
            // Reflection calls wrap the thrown error, so the inner message is the useful one. An
            // unknown command word prints nothing and returns 0.
            Console.WriteLine($"command failed: {line}: {(e.InnerException ?? e).Message}");
        }
        return 0;
    }

    // "Type.member" or "Type[i].member": the i-th active component of that type, or for static
    // members none; a type with no active component is reached through its own static instance.
    static (object, MemberInfo) Find(string path, int argCount = -1)
    {
        // A path that does not match leaves the groups empty, so the type lookup below throws.
        var match = Regex.Match(path, @"^(\w+)(?:\[(\d+)\])?\.(\w+)$");
        // This is the first type with that short name across all loaded assemblies; namespaces are
        // not compared.
        var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == match.Groups[1].Value);
        // argCount picks a method overload by parameter count. Fields and properties always pass,
        // and -1 takes the first member found.
        var member = type.GetMember(match.Groups[3].Value, Members).First(m => argCount < 0 || !(m is MethodInfo method) || method.GetParameters().Length == argCount);
        if (member is MethodBase { IsStatic: true } || member is FieldInfo { IsStatic: true }) return (null, member);
        var index = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
        var instances = SceneManager.roots.SelectMany(r => r.GetComponentsInChildren<Component>()).Where(type.IsInstanceOfType)
            .Concat(type.GetProperties(BindingFlags.Static | BindingFlags.Public).Where(p => p.PropertyType == type).Select(p => p.GetValue(null)));
        return (instances.ElementAt(index), member);
    }

    static object Value(object target, MemberInfo member) =>
        member is FieldInfo field ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target);

    static void Click(string path, string json)
    {
        // The default "[]" calls a parameterless method.
        var args = JArray.Parse(json);
        var (target, member) = Find(path, args.Count);
        if (member is MethodInfo method)
        {
            // Each JSON element is converted to its parameter's type. Find has already matched the
            // element count to the parameter count.
            method.Invoke(target, method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray());
        }
        else if (Value(target, member) is UIToggle toggle)
        {
            toggle.Click();
        }
        else
        {
            ((UIButton)Value(target, member)).onClickEvent.Invoke();
        }
    }

    static void Look(GameObject go, string indent)
    {
        // An inactive object hides its whole subtree from the listing.
        if (!go.activeSelf) return;
        // A TextMeshProUGUI text wins over an input field's text on the same object.
        var text = go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TMP_InputField>()?.text;
        var image = go.GetComponent<Image>();
        var toggle = go.GetComponent<UIToggle>();
        var line = indent + go.name;
        if (go.GetComponent<UIView>() != null) line += " (view)";
        if (go.GetComponent<UIPopup>() != null) line += " (popup)";
        if (text != null) line += ": " + text;
        // Fill is printed only below 1, with two decimals: 0.5 prints " 0.50". A missing sprite
        // prints "[]".
        if (image != null) line += $": [{image.sprite?.name}]" + (image.fillAmount < 1 ? $" {image.fillAmount:0.00}" : "");
        if (toggle != null) line += toggle.isOn ? ": on" : ": off";
        Console.WriteLine(line);
        for (int i = 0; i < go.transform.childCount; i++) Look(go.transform.GetChild(i).gameObject, indent + "  ");
    }

    static void Load(string sceneName)
    {
        // The old roots are destroyed before the name is checked, so an unknown name leaves no
        // scene and then throws.
        SceneManager.roots.ToList().ForEach(Object.Destroy);
        var root = sceneName switch
        {
            "Launcher" => LauncherScene(),
            "Login" => LoginScene(),
            "Test" => TestScene(),
            _ => throw new ArgumentException("no scene " + sceneName)
        };
        SceneManager.roots.Add(root);
        // Roots are built inactive and switched on only after every field is set, so nothing
        // activates on a half-built tree.
        root.SetActive(true);
        Console.WriteLine($"scene {sceneName} loaded");
    }

    static GameObject LauncherScene()
    {
        var canvas = Node("Canvas", null, false);
        var top = Node("TopView", canvas, false);
        Text("Title", top, "PG LAUNCHER");
        Add<UIViewMain>(canvas, ("topView", top));

        View(canvas, UIViewId.Launcher.Login).AddComponent<UIViewLogin>();

        var changeName = View(canvas, UIViewId.Launcher.ChangeName);
        Add<UIViewChangeName>(changeName, ("topView", top), ("username", Input("Username", changeName)),
            ("errorMessage", Text("Error", Node("ErrorBox", changeName))));

        // This item has no parent and is never a root, so it serves only as a prefab and Look and
        // Find do not see it.
        var gameItem = Node("GameItem");
        Add<AllGameItem>(gameItem, ("gameName", Text("Name", gameItem)), ("icon", Picture("Icon", gameItem)),
            ("openGameDetailButton", Button("OpenDetail", gameItem, "OPEN")));
        var home = View(canvas, UIViewId.Launcher.Home);
        var newGames = Node("NewGames", home);
        var allGames = Node("AllGames", home);
        var myGames = Node("MyGames", home, false);
        allGames.AddComponent<VerticalLayoutGroup>();
        // Field names must match the declared names exactly as spelled.
        var homeView = Add<UIViewHome>(home, ("launcherVersion", Text("Version", home)), ("ic", Text("IC", home)),
            ("myGameItemPrefab", gameItem.GetComponent<AllGameItem>()), ("myGameGroup", myGames), ("listMyGameContainer", myGames.transform),
            ("listNewGameContainer", newGames.transform), ("allGameItemPrefab", gameItem.GetComponent<AllGameItem>()),
            ("allGameGroup", allGames), ("listAllGameContainer", allGames.transform), ("laucherData", new CyriRenData()));
        home.GetComponent<UIView>().OnShowCallback.AddListener(homeView.OnViewShow);
        var storageItem = Node("StorageItem", home);
        Add<UnClaimStorageItem>(storageItem, ("itemIcon", Picture("Icon", storageItem)), ("itemQuantity", Text("Quantity", storageItem)),
            ("itemIcons", new[] { "play_bit", "infinity_credit" }.Select(t => new ItemIcon { type = t, icon = new Sprite { name = t } }).ToArray()));

        var detail = View(canvas, UIViewId.Launcher.GameDetail);
        var like = Add<UIToggle>(Node("Like", detail));
        var detailView = Add<UIViewGameDetail>(detail, ("size", Text("Size", detail)), ("version", Text("Version", detail)),
            ("mainImage", Picture("Main", detail)), ("gameLogo", Picture("Logo", detail)), ("leftPanelBackground", Picture("LeftPanel", detail)),
            ("likeToggle", like));
        like.onValueChanged.AddListener(detailView.OnLikeToggleStateChanged);

        Popup("PopupLoading", 0, "Loading");
        var uninstalling = Popup("PopupUninstalling", 0);
        var bar = Picture("Progress", uninstalling);
        bar.fillAmount = 0;
        Add<PopupUninstall>(uninstalling, ("uninstallingLabel", Text("Label", uninstalling, "Uninstalling")), ("progressImage", bar));
        var notEnoughSui = Popup("PopupNotEnoughSUI", 0, "Not enough SUI");
        Add<PopupNotEnoughSUI>(notEnoughSui, ("walletAddress", Text("WalletAddress", notEnoughSui)));
        // This gives two labels and then two buttons. SetTexts needs four strings to label the
        // buttons as well.
        Popup("PopupConfirm", 2, "", "");
        return canvas;
    }

    static GameObject LoginScene()
    {
        var form = Node("LoginForm", null, false);
        // "Test" must be a name that Load knows.
        Add<LoginBypass>(form, ("loginWebPortal", NetworkManager.apiUrl + "sign-in?deeplink=gamelauncher://"), ("afterLoginSceneName", "Test"),
            ("nameInputField", Input("Name", form)), ("emailInputField", Input("Email", form)), ("usernameInputField", Input("Username", form)),
            ("passwordInputField", Input("Password", form)), ("confirmPasswordInputField", Input("ConfirmPassword", form)),
            ("errorLabel", Text("Error", form)));
        return form;
    }

    static GameObject TestScene()
    {
        var root = Node("Test", null, false);
        root.AddComponent<Test>();
        root.AddComponent<TestScreen>();
        var item = Node("Item");
        Text("Text", item, "Item");
        var content = Node("Content", root);
        var items = Node("Items", content);
        Add<TestAddItemDynamic>(root, ("itemPrefab", item), ("itemContainer", items.transform), ("content", content.transform),
            ("allGamesGroup", items.AddComponent<VerticalLayoutGroup>()));
        Add<SimpleExample>(root, ("image", Picture("SimpleImage", root)), ("imageUrl", NetworkManager.apiUrl + "assets/copycat_killer_logo.png"));
        Add<PlaceholdersExample>(root, ("image_1", Picture("Image1", root)), ("image_2", Picture("Image2", root)),
            ("loadingSpr", new Texture2D { name = "loading" }), ("errorSpr", new Texture2D { name = "error" }),
            ("correctUrl", NetworkManager.apiUrl + "assets/copycat_killer_home.png"), ("wrongUrl", NetworkManager.apiUrl + "assets/missing.png"));
        return root;
    }

    static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        // A null parent leaves the object at top level.
        go.transform.SetParent(parent?.transform);
        return go;
    }

    static T Add<T>(GameObject go, params (string, object)[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        // A name that T does not declare makes GetField return null, and SetValue then throws.
        foreach (var (field, value) in fields) typeof(T).GetField(field, Members).SetValue(component, value);
        return component;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text = "") => Add<TextMeshProUGUI>(Node(name, parent), ("text", text));

    static TMP_InputField Input(string name, GameObject parent) => Add<TMP_InputField>(Node(name, parent));

    static Image Picture(string name, GameObject parent) => Add<Image>(Node(name, parent));

    static UIButton Button(string name, GameObject parent, string label)
    {
        var go = Node(name, parent);
        return Add<UIButton>(go, ("label", Text("Label", go, label)));
    }

    static GameObject View(GameObject parent, UIViewId.Launcher id)
    {
        var go = Node(id.ToString(), parent, false);
        Add<UIView>(go, ("viewName", id.ToString()));
        return go;
    }

    // A popup prefab, registered by name as Doozy's popup database does; its labels in order, then
    // its buttons' labels.
    static GameObject Popup(string name, int buttons, params string[] texts)
    {
        var go = Node(name);
        var popup = go.AddComponent<UIPopup>();
        // Labels hold the texts first and then the buttons' labels, so SetTexts indexes past the
        // texts into the buttons. For PopupConfirm, indices 2 and 3 are Button1 and Button2.
        popup.Labels.AddRange(texts.Select((t, i) => Text("Text" + i, go, t)));
        popup.Buttons.AddRange(Enumerable.Range(1, buttons).Select(i => Button("Button" + i, go, "")));
        popup.Labels.AddRange(popup.Buttons.Select(b => b.label));
        // Registering the same name again replaces the earlier prefab.
        UIPopup.database[name] = popup;
        return go;
    }
}
