/*
 * Shows a gift panel that, after a rewarded video, grants 1000 coins, saves the time of the claim
 * and closes itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TimeLimitedGiftView : BaseView
{
    Button closebtn;
    Button gainbtn;

    private void Awake()
    {
        #region
        closebtn = GetChildComponent<Button>("root/closebtn");
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        #endregion

        #region
        gainbtn = GetChildComponent<Button>("root/gainbtn");
        gainbtn.onClick.AddListener(() =>
        {
            Gain();
        });
        #endregion
    }

    private void Gain()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(()=> {
            // Coins are added only in the video callback, then saved and announced with
            // UpdateCoin.
            Singleton<DataManager>.Get().Coin += 1000;
            ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin);
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Reward);

            // The claim time is taken from the local clock and saved, then UpdateButton is sent
            // before the view destroys itself.
            Singleton<DataManager>.Get().TimeLimitedGiftTime = System.DateTime.Now;
            ES3.Save<System.DateTime>("TimeLimitedGiftTime", Singleton<DataManager>.Get().TimeLimitedGiftTime);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateButton);

            Destroy();
        });
    }
}
