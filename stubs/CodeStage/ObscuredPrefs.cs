// Stand-in for the Anti-Cheat Toolkit's ObscuredPrefs (CodeStage.AntiCheat.ObscuredTypes): the calls
// SaveAndLoad makes, kept as plain values in UnityEngine.PlayerPrefs. A missing key reads as 0, 0f,
// false or "".
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static int GetInt(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static float GetFloat(string key)
        {
            return PlayerPrefs.GetFloat(key, 0f);
        }

        public static void SetFloat(string key, float value)
        {
            PlayerPrefs.SetFloat(key, value);
        }

        public static string GetString(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        // Kept as the int 1 or 0.
        public static bool GetBool(string key)
        {
            return PlayerPrefs.GetInt(key, 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
