/*
 * Runs a daily prize wheel of eight 45-degree slots. OnInit resets the draw counters on a new day.
 * Draw picks a slot from cumulative ratios, then spins either for free or after a reward video.
 * OnDrawStarted spends a draw and chains two rotation tweens whose completion calls
 * OnDrawFinished. Even slots open a card package and odd slots pay coins, and isDrawing blocks
 * closing and new draws while the wheel turns.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LotteryView : BaseView
{
    private Button closebtn;
    private Button cancelbtn;
    private Button drawbtn;
    private Text times;
    private GameObject adicon;
    private Transform select;

    /// <summary>
    /// True from the start of the spin tweens until OnDrawFinished; the close, cancel and draw
    /// handlers return early while it is set.
    /// </summary>
    private bool isDrawing;
    /// <summary>
    /// Maps an even slot to a package through rewardIndex / 2: slot 0 gives package 2, slot 2 gives
    /// 1, slot 4 gives 0 and slot 6 gives 3.
    /// </summary>
    private int[] packageIndex = new int[] { 2, 1, 0, 3 };
    /// <summary>
    /// Wheel slot from 0 to 7, chosen in Draw and read again when the spin ends.
    /// </summary>
    private int rewardIndex;

    private void Awake()
    {
        closebtn = GetChildComponent<Button>("root/closebtn", false);
        closebtn.onClick.AddListener(() =>
        {
            if (isDrawing) { return; }
            Destroy(true, true);
        });
        cancelbtn = GetChildComponent<Button>("root/cancel", false);
        cancelbtn.onClick.AddListener(() =>
        {
            if (isDrawing) { return; }
            Destroy(true, true);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        drawbtn = GetChildComponent<Button>("root/drawbtn", false);
        drawbtn.onClick.AddListener(() =>
        {
            Draw();
        });
        times = GetChildComponent<Text>("root/times", false);
        adicon = GetChild("icon", drawbtn.gameObject, true);
        select = GetChild("root/select", false).transform;
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(LotteryViewAction));
    }

    protected override void OnInit()
    {
        // Resets the daily counters on a new day: 10 draws, and the first one is free.
        if (Singleton<DataManager>.Get().LotteryTime != MyTools.GetDayNumber())
        {
            Singleton<DataManager>.Get().LotteryTime = MyTools.GetDayNumber();
            ES3.Save("LotteryTime", Singleton<DataManager>.Get().LotteryTime);
            Singleton<DataManager>.Get().LotteryTimes = 10;
            ES3.Save("LotteryTimes", Singleton<DataManager>.Get().LotteryTimes);
            Singleton<DataManager>.Get().FreeLottery = true;
            ES3.Save("FreeLottery", Singleton<DataManager>.Get().FreeLottery);
        }
        times.text = Singleton<DataManager>.Get().LotteryTimes + "/10";
        // The ad icon is shown whenever the next draw needs a reward video.
        adicon.SetActive(!Singleton<DataManager>.Get().FreeLottery);
    }

    private void Draw()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        if (isDrawing) { return; }
        if (Singleton<DataManager>.Get().LotteryTimes <= 0)
        {
            return;
        }
        //剩余2次时必出卡
        if (Singleton<DataManager>.Get().LotteryTimes == 2)
        {
            rewardIndex = 6;
        }
        else
        {
            //概率计算结果
            float rnd = UnityEngine.Random.Range(0f, 1f);
            // LotteryRatio is read as cumulative thresholds, and the first entry above rnd wins:
            // with entries 0.1 and 0.3, rnd 0.25 gives slot 1. If no entry exceeds rnd,
            // rewardIndex keeps its value from the previous draw.
            for (int i = 0; i < Singleton<DataManager>.Get().LotteryRatio.Length; i++)
            {
                if (rnd < Singleton<DataManager>.Get().LotteryRatio[i])
                {
                    rewardIndex = i;
                    break;
                }
            }
        }
        // The free draw is cleared and saved before the spin. A paid draw starts, and spends a
        // count, only when the reward video callback runs.
        if (Singleton<DataManager>.Get().FreeLottery)
        {
            Singleton<DataManager>.Get().FreeLottery = false;
            ES3.Save("FreeLottery", Singleton<DataManager>.Get().FreeLottery);
            OnDrawStarted();
            return;
        }
        SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(() =>
        {
            OnDrawStarted();
        });
    }

    private void OnDrawStarted()
    {
        //扣除次数
        Singleton<DataManager>.Get().LotteryTimes--;
        ES3.Save("LotteryTimes", Singleton<DataManager>.Get().LotteryTimes);
        times.text = Singleton<DataManager>.Get().LotteryTimes + "/10";

        isDrawing = true;
        // The first tween turns 2520 degrees, seven full turns, in 3 seconds at constant speed.
        select.DORotate(Vector3.forward * -2520, 3, RotateMode.FastBeyond360).SetEase(Ease.Linear);
        // This tween starts as the first ends and eases to 45 degrees per slot, so slot 3 stops at
        // -135 degrees; its completion ends the draw.
        select.DORotate(Vector3.forward * (-45 * rewardIndex), 1, RotateMode.FastBeyond360).
            SetDelay(3).
            SetEase(Ease.OutQuad).OnComplete(() =>
            {
                OnDrawFinished();
            });
    }

    private void OnDrawFinished()
    {
        isDrawing = false;
        //开包或者金币
        if (rewardIndex == 0 || rewardIndex == 2 || rewardIndex == 4 || rewardIndex == 6)
        {
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_OpenPackage);
            Singleton<UINotify>.Get().SendNotification(UIEvent.OpenPackage, packageIndex[rewardIndex / 2], Singleton<DataManager>.Get().GetCardPackageReward(packageIndex[rewardIndex / 2]));
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCard);
        }
        else
        {
            var rewardCoin = 0;
            // Only odd slots reach here; any other value leaves the reward at 0.
            switch (rewardIndex)
            {
                case 1: rewardCoin = 1500; break;
                case 3: rewardCoin = 300; break;
                case 5: rewardCoin = 700; break;
                case 7: rewardCoin = 400; break;
                default: break;
            }
            Singleton<DataManager>.Get().Coin += rewardCoin;
            ES3.Save("Coin", Singleton<DataManager>.Get().Coin);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin);
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Reward);
        }
        // Refreshed after the spin because a free draw has been used up by this point.
        adicon.SetActive(!Singleton<DataManager>.Get().FreeLottery);
    }
}
