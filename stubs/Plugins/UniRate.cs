// Stand-in for the rating prompt plug-in (UniRate): there is no network here, so no prompt shows.
using UnityEngine;

public class UniRate
{
    public static readonly UniRate Instance = new UniRate();

    public bool ShouldPromptForRating()
    {
        return true;
    }

    public void PromptIfNetworkAvailable()
    {
        Debug.Log("UniRate: no network, no rating prompt.");
    }
}
