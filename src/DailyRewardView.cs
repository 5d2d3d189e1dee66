/*
 * Shows daily ad-reward progress and grants coins for each reward video, up to five per day.
 * OnInit resets the saved count when the stored day number differs from today's, then lights one
 * progress marker per claim already made. Gain plays a video, and its callback adds coins,
 * advances and saves the count, lights the next marker and closes the view.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardView : BaseView
{
    private Button closebtn;

    private Button gainbtn;

    private Transform progress;
    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn");
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateRedPoint);
        });

        gainbtn = this.GetChildComponent<Button>("root/gainbtn");
        gainbtn.onClick.AddListener(() =>
        {
            Gain();
        });

        progress = GetChild("root/progress").transform;
    }

    protected override void OnInit()
    {
        // Resets the count on a new calendar day.
        if (Singleton<DataManager>.Get().DailyRewardTime != MyTools.GetDayNumber())
        {
            Singleton<DataManager>.Get().DailyRewardTime = MyTools.GetDayNumber();
            ES3.Save("DailyRewardTime", Singleton<DataManager>.Get().DailyRewardTime);
            Singleton<DataManager>.Get().DailyRewardTimes = 0;
            ES3.Save("DailyRewardTimes", Singleton<DataManager>.Get().DailyRewardTimes);
        }

        for (int i = 0; i < progress.childCount; i++)
        {
            // For example, with DailyRewardTimes at 3, children 0 to 2 are shown and the rest are
            // hidden.
            progress.GetChild(i).gameObject.SetActive(i < Singleton<DataManager>.Get().DailyRewardTimes);
        }
    }

    private void Gain()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Caps claims at five per day. At that point a press plays only the click sound.
        if (Singleton<DataManager>.Get().DailyRewardTimes >= 5)
            return;

        // All rewards are granted inside the callback passed to PlayRewardVideo.
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            Singleton<DataManager>.Get().Coin += 300;
            Singleton<DataManager>.Get().DailyRewardTimes++;
            ES3.Save("DailyRewardTimes", Singleton<DataManager>.Get().DailyRewardTimes);
            // The fifth claim adds a 3000 bonus on top of its 300, so a full day yields 5×300+3000
            // = 4500 coins.
            if (Singleton<DataManager>.Get().DailyRewardTimes == 5)
            {
                Singleton<DataManager>.Get().Coin += 3000;
            }
            ES3.Save("Coin", Singleton<DataManager>.Get().Coin);
            // The count minus one is the index of the marker for the claim just made. For example,
            // the third claim lights child 2.
            progress.GetChild(Singleton<DataManager>.Get().DailyRewardTimes - 1).gameObject.SetActive(true);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin);
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Reward);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateButton);
            Destroy();
        });
    }
}
