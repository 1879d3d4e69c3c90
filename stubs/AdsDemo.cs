// Stand-in for the ad network's demo component (AdsDemo). It shows no ads: a rewarded video is
// loaded at once when requested, "played" when shown, and its reward reported to the game.
using UnityEngine;

public class AdsDemo : MonoBehaviour
{
    public bool isVideoLoaded;

    public void RequestRewardBasedVideo()
    {
        isVideoLoaded = true;
        Debug.Log("AdsDemo: rewarded video loaded");
    }

    /// <summary>False when no video is loaded; else plays it, uses it up and reports the reward.</summary>
    public bool ShowRewardBasedVideo()
    {
        if (!isVideoLoaded) return false;
        isVideoLoaded = false;
        Debug.Log("AdsDemo: rewarded video played");
        GameController._Instance.RewardVidioCallBack();
        return true;
    }

    public void RequestBanner()
    {
        Debug.Log("AdsDemo: banner requested");
    }

    public void RequestInterstitial()
    {
        Debug.Log("AdsDemo: interstitial requested");
    }

    public void ShowInterstitial()
    {
        Debug.Log("AdsDemo: interstitial shown");
    }
}
