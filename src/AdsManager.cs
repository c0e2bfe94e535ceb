using UnityEngine;

/// <summary>
/// Holds whether ads were removed by a RemoveAds purchase in this run.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    public bool m_NoAds;

    void Awake()
    {
        instance = this;
    }
}
