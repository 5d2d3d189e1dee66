// Stand-in for the ad service: no ads can be shown here, so each video is said on the console, and
// a rewarded one pays out as a fully watched video does.
using System;
using UnityEngine;

public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public void InitAd() => Debug.Log("ad: service started");

    public void PlayFullScreenVideo() => Debug.Log("ad: full-screen video played");

    public void PlayRewardVideo(Action onRewarded)
    {
        Debug.Log("ad: reward video watched");
        onRewarded();
    }
}
