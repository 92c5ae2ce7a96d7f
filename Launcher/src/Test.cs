using UnityEngine;
using System;
using System.Globalization;

public class Test: MonoBehaviour {
    
    void Start() {
        // The T and Z are matched as literal characters; the output shows hour:minute, then
        // month/day/year.
        Debug.Log(DateTime.ParseExact("2023-07-12T14:37:03.299Z", "yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToString("HH:mm MM/dd/yyyy"));
    }

    public void Restart() {
        Application.Quit();
    }

    public void OnApplicationQuit() {

    }
}
