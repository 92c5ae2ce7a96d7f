// Stand-in for the Davinci image loader: downloads a picture with HttpClient into an Image, with
// loading and error placeholders and a cache. Fading is the renderer's and is not done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Davinci
{
    static readonly HttpClient client = new HttpClient();
    static readonly Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

    string url;
    Image target;
    Texture2D loadingPlaceholder, errorPlaceholder;
    bool cached = true;

    public static Davinci get() => new Davinci();

    public Davinci load(string url) { this.url = url; return this; }
    public Davinci into(Image image) { target = image; return this; }
    public Davinci setCached(bool cached) { this.cached = cached; return this; }
    /// <summary>
    /// Fade time is ignored in this stub, while Davinci fades the picture in over it.
    /// </summary>
    public Davinci setFadeTime(float fadeTime) => this;
    public Davinci setLoadingPlaceholder(Texture2D placeholder) { loadingPlaceholder = placeholder; return this; }
    public Davinci setErrorPlaceholder(Texture2D placeholder) { errorPlaceholder = placeholder; return this; }

    public async void start()
    {
        Show(loadingPlaceholder);
        try
        {
            if (!cached || !cache.TryGetValue(url, out var texture))
            {
                texture = new Texture2D { name = url, bytes = await client.GetByteArrayAsync(url) };
                if (cached) cache[url] = texture;
            }
            Show(texture);
        }
        catch (Exception e)
        {
            Show(errorPlaceholder);
            Debug.LogError($"Davinci: {url}: {e.Message}");
        }
    }

    void Show(Texture2D texture)
    {
        if (target != null && texture != null) target.sprite = new Sprite { name = texture.name };
    }
}
