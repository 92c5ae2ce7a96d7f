// Stand-in for the Universal Deep Linking plug-in (ImaginationOverflow.UniversalDeepLinking): raises
// a gamelauncher:// link given to the launcher as an argument, and each link that DeeplinkChecker
// writes into ShareLink.txt beside the launcher while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ImaginationOverflow.UniversalDeepLinking
{
    public class LinkActivation
    {
        public string Uri;
        public Dictionary<string, string> QueryString = new Dictionary<string, string>();

        public LinkActivation(string uri)
        {
            Uri = uri;
            var query = uri.Contains('?') ? uri.Substring(uri.IndexOf('?') + 1) : "";
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                QueryString[System.Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? System.Uri.UnescapeDataString(parts[1]) : "";
            }
        }
    }

    public delegate void LinkActivationHandler(LinkActivation linkActivation);

    public class DeepLinkManager
    {
        public static DeepLinkManager Instance { get; } = new DeepLinkManager();

        readonly string shareLinkPath = Path.Combine(AppContext.BaseDirectory, "ShareLink.txt");
        readonly List<LinkActivation> pending = new List<LinkActivation>();
        LinkActivationHandler handlers;

        DeepLinkManager()
        {
            pending.AddRange(Environment.GetCommandLineArgs().Where(a => a.StartsWith("gamelauncher://")).Select(a => new LinkActivation(a)));
            File.Delete(shareLinkPath);
            WatchShareLink();
        }

        public event LinkActivationHandler LinkActivated
        {
            add
            {
                handlers += value;
                var links = pending.ToList();
                pending.Clear();
                links.ForEach(Raise);
            }
            remove => handlers -= value;
        }

        void Raise(LinkActivation link)
        {
            if (handlers == null) pending.Add(link);
            else handlers(link);
        }

        async void WatchShareLink()
        {
            while (true)
            {
                await Task.Delay(100);
                if (!File.Exists(shareLinkPath)) continue;
                var uri = File.ReadAllText(shareLinkPath).Trim();
                if (uri.Length == 0) continue;
                File.Delete(shareLinkPath);
                Raise(new LinkActivation(uri));
            }
        }
    }
}
