using UnityEngine;

/// <summary>
/// Holds whether ads are removed (bought through RemoveAds).
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    public bool m_NoAds;

    void Awake()
    {
        instance = this;
        m_NoAds = PlayerPrefs.GetInt("Block_RemoveAds", 0) == 1;
    }
}
