using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Counts the crashes and shows an interstitial ad every crashesPerInterstitial of them.
/// </summary>
public class AdManager : MonoBehaviour
{
    public int crashesPerInterstitial;
    public string interstitialPlacementId;
    int crashCount;

    public void CheckIfInterstitialWillBeShown()
    {
        crashCount++;
        if (crashCount % crashesPerInterstitial == 0)
        {
            Advertisement.Show(interstitialPlacementId);
        }
    }
}
