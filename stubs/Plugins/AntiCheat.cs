// Stand-in for the anti-cheat plug-in (CodeStage.AntiCheat): prefs are kept plainly in PlayerPrefs and no cheating is ever detected.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static Action onAlterationDetected;

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }
}

namespace CodeStage.AntiCheat.Detectors
{
    public static class ObscuredCheatingDetector
    {
        /// <summary>The callback given to StartDetection; never called here.</summary>
        public static Action Callback { get; private set; }

        public static void StartDetection(Action callback)
        {
            Callback = callback;
        }
    }
}
