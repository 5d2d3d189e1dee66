/*
 * Shows a seven-day sign-in calendar and pays each day's reward either once through the plain
 * button or twice after a rewarded video. The day state lives in DataManager and is persisted with
 * ES3: the day number of the last claim, the count of claimed days, and two flags for the normal
 * and double claims still open today. InitUI reopens both claims when the day changes and then
 * redraws. The buttons and item clicks open a popup that fixes rewardTimes, and its confirm runs
 * OnSignIn. OnSignIn pays the reward, advances the count on the first claim of the day and closes
 * the claim just used.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SignInView : BaseView
{
    Button closebtn;
    Button gainbtn; Image gainbtnbg; Image gainbtntext;
    Button confirmbtn; Image confirmbtnbg; Image confirmbtntext;
    /// <summary>
    /// Sized for seven calendar items; Awake fills them from the children of root/items, so more
    /// than seven children would overrun these arrays.
    /// </summary>
    Button[] itembtn = new Button[7]; Image[] itemimage = new Image[7]; GameObject[] itemmask = new GameObject[7];
    GameObject popup, doublereward;
    Image normalrewardimage, doublerewardimage;
    Button popupconfirmbtn;
    Text timer;

    /// <summary>
    /// requaireRefreshUI asks InitUI to redraw items and buttons; canSignIn is true while either
    /// claim is still open today.
    /// </summary>
    bool requaireRefreshUI, canSignIn;
    /// <summary>
    /// rewardIndex is today's item in the calendar, 0 to 6; rewardTimes is 1 or 2, set by
    /// OpenPopupPanel and read by OnSignIn as the reward multiplier.
    /// </summary>
    int rewardIndex, rewardTimes;
    /// <summary>
    /// seconds counts down to the next day; refreshTimer holds the Time.time of the last countdown
    /// tick.
    /// </summary>
    int seconds;
    float refreshTimer;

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
            GainByAd();
        });
        gainbtnbg = GetChildComponent<Image>("bg", gainbtn.gameObject);
        gainbtntext = GetChildComponent<Image>("title", gainbtn.gameObject);
        #endregion
        #region 
        confirmbtn = GetChildComponent<Button>("root/confirmbtn");
        confirmbtn.onClick.AddListener(() =>
        {
            Gain();
        });
        confirmbtnbg = GetChildComponent<Image>("bg", confirmbtn.gameObject);
        confirmbtntext = GetChildComponent<Image>("title", confirmbtn.gameObject);
        #endregion
        #region 
        var items = GetChild("root/items").transform;
        for (int i = 0; i < items.childCount; i++)
        {
            // Copy of the loop index, because the lambdas would otherwise all capture the one loop
            // variable and see its final value.
            int temp = i;
            itembtn[i] = items.GetChild(i).GetComponent<Button>();
            itembtn[i].onClick.AddListener(() =>
            {
                GainByClickItem(temp);
            });
            itemimage[i] = GetChildComponent<Image>("base", items.GetChild(i).gameObject);
            itemmask[i] = GetChild("mask", items.GetChild(i).gameObject);
        }
        #endregion
        #region 
        popup = GetChild("popup");
        doublereward = GetChild("reward/double", popup);
        normalrewardimage = GetChildComponent<Image>("reward/normal/base", popup);
        doublerewardimage = GetChildComponent<Image>("base", doublereward);
        popupconfirmbtn = GetChildComponent<Button>("confirmbtn", popup);
        popupconfirmbtn.onClick.AddListener(() =>
        {
            OnSignIn();
        });
        #endregion

        #region 
        timer = GetChildComponent<Text>("root/timer");
        #endregion
    }
    private void Update()
    {
        // Ticks at most once per frame and once per second, taking one from seconds each tick; at
        // zero InitUI runs the day rollover and reloads seconds from the clock.
        if (Time.time - refreshTimer >= 1)
        {
            refreshTimer = Time.time;
            seconds--;
            if (seconds <= 0)
            {
                InitUI();
            }
            timer.text = MyTools.ParseSecondsToHHMMSS(seconds);
        }
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(SignInViewAction).Name);
    }
    public override void OnPreCreateView(int loaderId)
    {
        // Set before the base call so the first InitUI draws items and buttons even when the day
        // has not changed.
        requaireRefreshUI = true;
        base.OnPreCreateView(loaderId);
    }
    protected override void OnInit()
    {
        InitUI();
        // Taken after InitUI so the first countdown tick comes about a second after opening.
        refreshTimer = Time.time;
    }

    private void InitUI()
    {
        // A stored claim day other than today means a new sign-in day: after seven claimed days
        // the count wraps to 0, and both claims reopen and are saved.
        if (Singleton<DataManager>.Get().SignInRewardTime != MyTools.GetDayNumber())
        {
            Singleton<DataManager>.Get().SignInRewardTimes = Singleton<DataManager>.Get().SignInRewardTimes == 7 ? 0 : Singleton<DataManager>.Get().SignInRewardTimes;
            Singleton<DataManager>.Get().NormalSignInReward = true;
            ES3.Save<bool>("NormalSignInReward", Singleton<DataManager>.Get().NormalSignInReward);
            Singleton<DataManager>.Get().DoubleSignInReward = true;
            ES3.Save<bool>("DoubleSignInReward", Singleton<DataManager>.Get().DoubleSignInReward);

            requaireRefreshUI = true;
        }

        if (requaireRefreshUI)
        {
            requaireRefreshUI = false;
            canSignIn = Singleton<DataManager>.Get().NormalSignInReward || Singleton<DataManager>.Get().DoubleSignInReward;
            // The first claim of the day has already advanced the count, so while the other claim
            // is open, today is the item before it.
            rewardIndex = Singleton<DataManager>.Get().SignInRewardTimes - (canSignIn && Singleton<DataManager>.Get().SignInRewardTime == MyTools.GetDayNumber() ? 1 : 0);
            // Items before today are masked as claimed, e.g. rewardIndex 3 masks items 0, 1 and 2;
            // while a claim is open, today's item pulses with an endless yoyo scale tween.
            for (int i = 0; i < itemmask.Length; i++)
            {
                itemmask[i].SetActive(i < rewardIndex);
                if (canSignIn && i == rewardIndex)
                {
                    itembtn[i].transform.DOScale(Vector3.one * 1.05f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InCirc);
                }
            }

            // Each button takes the disabled material and the gained text once its claim is used.
            gainbtnbg.material = Singleton<DataManager>.Get().DoubleSignInReward ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
            gainbtntext.sprite = Singleton<DataManager>.Get().DoubleSignInReward ? Singleton<UIManager>.Get().UIData.UI_SignIn_Text_Gain_Ad : Singleton<UIManager>.Get().UIData.UI_SignIn_Text_Gained;
            gainbtntext.SetNativeSize();
            confirmbtnbg.material = Singleton<DataManager>.Get().NormalSignInReward ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
            confirmbtntext.sprite = Singleton<DataManager>.Get().NormalSignInReward ? Singleton<UIManager>.Get().UIData.UI_SignIn_Text_Gain : Singleton<UIManager>.Get().UIData.UI_SignIn_Text_Gained;
            confirmbtntext.SetNativeSize();
        }
        seconds = MyTools.GetSecondsUntilNextDay();
        timer.text = MyTools.ParseSecondsToHHMMSS(seconds);
    }

    private void Gain()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Opens the single-reward popup only while the normal claim is open; otherwise the click
        // just plays the sound.
        if (Singleton<DataManager>.Get().NormalSignInReward) OpenPopupPanel(1);
    }

    private void GainByAd()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // The double-reward popup opens only from the reward-video callback, and only while the
        // double claim is open.
        if (Singleton<DataManager>.Get().DoubleSignInReward) SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(()=> { OpenPopupPanel(2); });
    }

    private void GainByClickItem(int index)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // Only today's item reacts, and only while a claim is open; it offers the normal claim
        // first and the double one after that, and any other item shows a tip.
        if (canSignIn && index == rewardIndex)
        {
            OpenPopupPanel(Singleton<DataManager>.Get().NormalSignInReward ? 1 : 2);
        }
        else
        {
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Tips, TipsType.TipsType_TodayIsNotSignInDay);    
        }
    }

    private void OpenPopupPanel(int times)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        popup.SetActive(true);
        // Kept for OnSignIn, which runs from the popup's confirm button.
        rewardTimes = times;
        doublereward.SetActive(times == 2);
        // Both reward images reuse today's calendar item sprite; the second is cleared for a
        // single reward.
        normalrewardimage.sprite = itemimage[rewardIndex].sprite;
        doublerewardimage.sprite = times == 2 ? itemimage[rewardIndex].sprite : null;
    }

    private void OnSignIn()
    {
        popup.SetActive(false);

        // Days 0, 1 and 6 open a card package: package 1 on day 0, package 3 on days 1 and 6. A
        // double reward opens a second package view when the first one closes, through its
        // OnCloseAction.
        switch (rewardIndex)
        {
            case 0:                             //卡包
            case 1:                             //卡包
            case 6:                             //卡包
                {
                    var view = Singleton<UIManager>.Get().CreateView<BaseView>(UI_Type_Enum.E_OpenPackage);
                    int pacageIndex = rewardIndex == 0 ? 1 : 3;
                    Singleton<UINotify>.Get().SendNotification(UIEvent.OpenPackage, pacageIndex, Singleton<DataManager>.Get().GetCardPackageReward(pacageIndex));
                    if (rewardTimes == 1) view.OnCloseAction = null;
                    else
                    {
                        view.OnCloseAction = () =>
                        {
                            var nextView = Singleton<UIManager>.Get().CreateView<BaseView>(UI_Type_Enum.E_OpenPackage);
                            int nextPacageIndex = rewardIndex == 0 ? 1 : 3;
                            Singleton<UINotify>.Get().SendNotification(UIEvent.OpenPackage, nextPacageIndex, Singleton<DataManager>.Get().GetCardPackageReward(nextPacageIndex));
                            nextView.OnCloseAction = null;
                        };
                    }
                    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCard);
                    break;
                }
            default:
                {
                    // Days 2 to 5 pay coins times rewardTimes, e.g. day 4 with a double reward
                    // adds 700 × 2 = 1400; any other index pays 0.
                    int number = 0;
                    switch(rewardIndex)
                    {
                        case 2: number = 400; break;            //免费钻石
                        case 3: number = 500; break;            //免费钻石
                        case 4: number = 700; break;            //免费钻石
                        case 5: number = 1000; break;           //免费钻石
                    }
                    Singleton<DataManager>.Get().Coin += number * rewardTimes;
                    ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
                    Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin);
                    Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Reward);
                    break;
                }
        }

        // Only the first claim of a day advances the count and stamps today, so taking both claims
        // counts as one day; e.g. a count of 2 becomes 3 after the first claim and stays 3 after
        // the second.
        if (Singleton<DataManager>.Get().SignInRewardTime != MyTools.GetDayNumber())
        {
            Singleton<DataManager>.Get().SignInRewardTimes++;
            ES3.Save<int>("SignInRewardTimes", Singleton<DataManager>.Get().SignInRewardTimes);

            Singleton<DataManager>.Get().SignInRewardTime = MyTools.GetDayNumber();
            ES3.Save<int>("SignInRewardTime", Singleton<DataManager>.Get().SignInRewardTime);
        }

        // Closes the claim just used, saves its flag and greys its button at once, without waiting
        // for InitUI.
        if (rewardTimes == 1)
        {
            Singleton<DataManager>.Get().NormalSignInReward = false;
            ES3.Save<bool>("NormalSignInReward", Singleton<DataManager>.Get().NormalSignInReward);
            confirmbtnbg.material = Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
            confirmbtntext.sprite = Singleton<UIManager>.Get().UIData.UI_SignIn_Text_Gained;
            confirmbtntext.SetNativeSize();
        }
        else
        {
            Singleton<DataManager>.Get().DoubleSignInReward = false;
            ES3.Save<bool>("DoubleSignInReward", Singleton<DataManager>.Get().DoubleSignInReward);
            gainbtnbg.material = Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
            gainbtntext.sprite = Singleton<UIManager>.Get().UIData.UI_SignIn_Text_Gained;
            gainbtntext.SetNativeSize();
        }

        // With both claims used, today's item stops pulsing, returns to normal scale and is masked
        // like the earlier days.
        if (Singleton<DataManager>.Get().NormalSignInReward == false && Singleton<DataManager>.Get().DoubleSignInReward == false)
        {
            itembtn[rewardIndex].transform.DOKill();
            itembtn[rewardIndex].transform.localScale = Vector3.one;
            itemmask[rewardIndex].SetActive(true);
        }

        // Recomputed last so later item clicks today see the closed claims.
        canSignIn = Singleton<DataManager>.Get().NormalSignInReward || Singleton<DataManager>.Get().DoubleSignInReward;
    }
}
