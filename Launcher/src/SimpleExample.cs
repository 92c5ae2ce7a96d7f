using UnityEngine;
using UnityEngine.UI;

public class SimpleExample : MonoBehaviour {
    
    public Image image;
    public string imageUrl;
    
    void Start() {
        // Loads imageUrl into image once, when this object starts.
        Davinci.get().load(imageUrl).into(image).start();
    }
    
}
