// Stand-in for the ad and analytics SDK behind GameEntry.Sdk: there is no ad network here, so it prints
// what it is asked to send or show, and a reward video is ready only when a setting says so.
using System;
using System.Linq;
using GameSlash;

public class SdkComponent
{
    /// <summary>Setting: a reward video is loaded and ready to show.</summary>
    public bool RewardVideoReady;

    /// <summary>Setting: the viewer closes the reward video before its end.</summary>
    public bool ViewerLeavesEarly;

    public void SendEvent(string eventName, params object[] pairs) =>
        Console.WriteLine($"analytics {eventName} {string.Join(" ", pairs.Chunk(2).Select(pair => $"{pair[0]}={pair[1]}"))}");

    public bool IsRewardVideoReady() => RewardVideoReady;

    public void ShowRewardAD()
    {
        Console.WriteLine($"ad reward video {(ViewerLeavesEarly ? "left early" : "watched")}");
        GameEntry.Event.Fire(this, new AdEventArgs(Ad.AD_Type.Game_BuyItem, !ViewerLeavesEarly));
    }

    public void ShowInterstitialAD() => Console.WriteLine("ad interstitial shown");
}
