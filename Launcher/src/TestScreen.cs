using UnityEngine;

public class TestScreen : MonoBehaviour {
    void Start() {
        // Starts windowed at 500x400; ChangeScreenResolution later switches to 800x600, still
        // windowed.
        Screen.SetResolution(500, 400, false);
    }

    public void ChangeScreenResolution() {
        Screen.SetResolution(800, 600, false);
    }
}
