using UnityEngine;
using UnityEngine.UI;

public class PlaceholdersExample : MonoBehaviour {
    
    public Image image_1;
    public Image image_2;
    public Texture2D loadingSpr;
    public Texture2D errorSpr;
    public string correctUrl;
    public string wrongUrl;
    
    // Use this for initialization
    void Start() {
        // Both loads use the same placeholders and caching setting, so only the URL and the target
        // image differ between them.
        Davinci.get().load(correctUrl)
            .setLoadingPlaceholder(loadingSpr)
            .setErrorPlaceholder(errorSpr)
            .setCached(false)
            .into(image_1)
            .start();
        
        Davinci.get().load(wrongUrl)
            .setLoadingPlaceholder(loadingSpr)
            .setErrorPlaceholder(errorSpr)
            .setCached(false)
            .into(image_2)
            .start();
    }
}
