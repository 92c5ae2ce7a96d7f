// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.Storage): values kept in
// PlayerPrefs under a key form of its own, without encryption.
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.Storage
{
    public static class ObscuredPrefs
    {
        public static event Action NotGenuineDataDetected;

        static string Key(string key) => "ObscuredPrefs." + key;

        public static T Get<T>(string key)
        {
            var value = PlayerPrefs.GetString(Key(key), null);
            return value == null ? default : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public static void Set<T>(string key, T value) =>
            PlayerPrefs.SetString(Key(key), Convert.ToString(value, CultureInfo.InvariantCulture));
    }
}
