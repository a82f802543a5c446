// Stand-in for the interstitial ads service, not rebuilt: no ad is shown; ShowNow logs one and it closes at once.
using System;
using UnityEngine;

public class MIBEVO_Show
{
    public static event Action InterstitialCompleted;

    public static MIBEVO_Show Instance { get; } = new MIBEVO_Show();

    public void ShowNow()
    {
        Debug.Log("Interstitial ad shown");
        InterstitialCompleted?.Invoke();
    }

    public void ClearInterstitialCompleted() => InterstitialCompleted = null;
}
