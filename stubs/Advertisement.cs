// Stand-in of the Unity Ads service: no ad network is reached; showing an ad prints that it shows.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show(string placementId) => Console.WriteLine("Ad: interstitial " + placementId + " shows");
    }
}
