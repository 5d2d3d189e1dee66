/*
 * Runs a four-slot card store whose stock is rolled once per day and can be rerolled up to ten
 * times a day after a rewarded video. Stock ids, sold-out flags, the reroll budget and its day
 * stamp live in DataManager and are persisted with ES3. The view keeps its own arrays of ids,
 * prices and sold-out flags for display. InitUI handles the day change and either rolls new stock
 * or rebuilds it from saved data. OpenPopupPanel picks a slot and checks coins, Buy then charges
 * for that slot, and Refresh rerolls the stock.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoreView : BaseView
{
    Button closebtn;
    Button resetbtn;
    /// <summary>
    /// Sized for four slots, filled from the children of root/items in Awake.
    /// </summary>
    Button[] itembtn = new Button[4]; Image[] itemimage = new Image[4]; Text[] itemprice = new Text[4]; GameObject[] itemsoldout = new GameObject[4];
    Text timer, times;
    GameObject popup;
    Text title;
    Image icon;
    Button popupconfirmbtn, popupclosebtn;

    /// <summary>
    /// cardIndex is the slot chosen in the last OpenPopupPanel call; Buy charges for that slot and
    /// marks it sold.
    /// </summary>
    int cardIndex;
    int[] cardId = new int[4], cardPrice = new int[4];
    bool[] cardSoldOut = new bool[4];

    int seconds;
    float refreshTimer;
    /// <summary>
    /// requaireRefresh enables the countdown in Update between OnInit and OnClose;
    /// requaireRefreshUI asks InitUI to redraw the slots.
    /// </summary>
    bool requaireRefresh, requaireRefreshUI;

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
        resetbtn = GetChildComponent<Button>("root/resetbtn");
        resetbtn.onClick.AddListener(() =>
        {
            Refresh();
        });
        #endregion

        #region
        timer = GetChildComponent<Text>("root/timer");
        times = GetChildComponent<Text>("root/times");
        var items = GetChild("root/items").transform;
        for (int i = 0; i < items.childCount; i++)
        {
            int temp = i;
            itembtn[i] = items.GetChild(i).GetComponent<Button>();
            itembtn[i].onClick.AddListener(() =>
            {
                OpenPopupPanel(temp);
            });
            itemimage[i] = GetChildComponent<Image>("card", itembtn[i].gameObject);
            itemprice[i] = GetChildComponent<Text>("price", itembtn[i].gameObject);
            itemsoldout[i] = GetChild("soldout", itembtn[i].gameObject);
        }
        #endregion

        #region
        popup = GetChild("popup");
        title = GetChildComponent<Text>("text", popup);
        icon = GetChildComponent<Image>("icon", popup);
        popupconfirmbtn = GetChildComponent<Button>("confirmbtn", popup);
        popupconfirmbtn.onClick.AddListener(() =>
        {
            Buy();
        });
        popupclosebtn = GetChildComponent<Button>("closebtn", popup);
        popupclosebtn.onClick.AddListener(() =>
        {
            ClosePopupPanel();
        });
        #endregion
    }

    private void Update()
    {
        // Ticks once per second while the view is open; when the countdown reaches zero, InitUI
        // rolls over the day and reloads seconds from the clock.
        if (requaireRefresh && Time.time - refreshTimer >= 1)
        {
            refreshTimer = Time.time;                               //刷新时间
            seconds--;
            if (seconds <= 0)
            {
                InitUI();                                           //刷新界面
            }
            timer.text = MyTools.ParseSecondsToHHMMSS(seconds);     //更新计时
        }
    }

    public override void OnPreCreateView(int loaderId)
    {
        // Set before the base call so the first InitUI fills the slots from the saved stock even
        // on the same day.
        requaireRefreshUI = true;
        base.OnPreCreateView(loaderId);
    }

    protected override void OnInit()
    {
        InitUI();
        refreshTimer = Time.time;
        requaireRefresh = true;
    }

    public override void OnClose()
    {
        base.OnClose();
        requaireRefresh = false;
    }

    private void InitUI()
    {
        // On a new day, this resets the reroll budget to 10 and forces a new card roll.
        if (Singleton<DataManager>.Get().StoreRefreshTime != MyTools.GetDayNumber())
        {
            Singleton<DataManager>.Get().StoreRefreshTime = MyTools.GetDayNumber();
            ES3.Save<int>("StoreRefreshTime", Singleton<DataManager>.Get().StoreRefreshTime);
            Singleton<DataManager>.Get().StoreRefreshTimes = 10;
            ES3.Save<int>("StoreRefreshTimes", Singleton<DataManager>.Get().StoreRefreshTimes);
            // The roll flag is set only on a day change here and is cleared when the stock is
            // rolled below.
            Singleton<DataManager>.Get().StoreRefresh = true;
            requaireRefreshUI = true;
        }

        if (requaireRefreshUI)
        {
            requaireRefreshUI = false;
            if (Singleton<DataManager>.Get().StoreRefresh)  //商店需要刷新
            {
                Singleton<DataManager>.Get().StoreRefresh = false;
                // Unity's integer Random.Range excludes its upper bound: one slot from 0 to 3 gets
                // a card id from 74 to 79, priced from DinosaurRecyclePrice[7]; the other slots
                // take any id from 0 to 79 and may repeat ids.
                var sureSSRSlot = Random.Range(0, 4);
                var sureSSRCardId = Random.Range(74, 80);
                for (int i = 0; i < cardId.Length; i++)
                {
                    if(i == sureSSRSlot)
                    {
                        cardId[i] = sureSSRCardId;
                        cardPrice[i] = (int)(Singleton<DataManager>.Get().DinosaurRecyclePrice[7] * 1.5f);
                    }
                    else
                    {
                        cardId[i] = Random.Range(0, 80);
                        // Price is the recycle price for the card's QualityNumber, minus one
                        // because the array is 0-based, times 1.5 and truncated; e.g. a recycle
                        // price of 75 gives 112.
                        cardPrice[i] = (int)(Singleton<DataManager>.Get().DinosaurRecyclePrice[Singleton<DataManager>.Get().DinosaurDatas[cardId[i]].QualityNumber - 1] * 1.5f);
                    }
                    cardSoldOut[i] = false;
                    itembtn[i].interactable = true;
                    itemimage[i].sprite = Singleton<DataManager>.Get().DinosaurDatas[cardId[i]].Card;
                    itemprice[i].text = cardPrice[i].ToString();
                    itemsoldout[i].SetActive(false);
                }
                //存储
                Singleton<DataManager>.Get().StoreCardId = cardId;
                // Arrays are assigned by reference, so after a roll DataManager and this view
                // share the same id and sold-out arrays.
                ES3.Save<int[]>("StoreCardId", Singleton<DataManager>.Get().StoreCardId);
                Singleton<DataManager>.Get().StoreCardSoldOut = cardSoldOut;
                ES3.Save<bool[]>("StoreCardSoldOut", Singleton<DataManager>.Get().StoreCardSoldOut);
            }
            else
            {
                // Without a roll, the slots are rebuilt from the saved ids and sold-out flags,
                // with prices recomputed from each card's quality; sold-out slots are disabled and
                // show their badge.
                for (int i = 0; i < Singleton<DataManager>.Get().StoreCardId.Length; i++)
                {
                    cardId[i] = Singleton<DataManager>.Get().StoreCardId[i];
                    cardPrice[i] = (int)(Singleton<DataManager>.Get().DinosaurRecyclePrice[Singleton<DataManager>.Get().DinosaurDatas[cardId[i]].QualityNumber - 1] * 1.5f);
                    cardSoldOut[i] = Singleton<DataManager>.Get().StoreCardSoldOut[i];
                    itembtn[i].interactable = !cardSoldOut[i];
                    itemimage[i].sprite = Singleton<DataManager>.Get().DinosaurDatas[cardId[i]].Card;
                    itemprice[i].text = cardPrice[i].ToString();
                    itemsoldout[i].SetActive(cardSoldOut[i]);
                }
            }
        }

        seconds = MyTools.GetSecondsUntilNextDay();
        timer.text = MyTools.ParseSecondsToHHMMSS(seconds);
        // Shows the remaining rerolls out of the daily ten.
        times.text = Singleton<DataManager>.Get().StoreRefreshTimes + "/10";
    }

    private void OpenPopupPanel(int index)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // A sold-out slot or too few coins stops here, so the confirm popup only opens after both
        // checks pass.
        if (cardSoldOut[index]) return;
        if (Singleton<DataManager>.Get().Coin < cardPrice[index])
        {
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Tips, TipsType.TipsType_DiamondIsNotEnough);
            return;
        }
        popup.SetActive(true);
        cardIndex = index;
        // The prompt text takes the price and the card's name.
        title.text = string.Format("您确定花费{0}钻石购买{1}吗?", cardPrice[cardIndex], Singleton<DataManager>.Get().DinosaurDatas[cardId[cardIndex]].Name);
        icon.sprite = itemimage[cardIndex].sprite;
    }

    private void ClosePopupPanel()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        popup.SetActive(false);
    }

    private void Buy()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        ClosePopupPanel();
        // Coins are not checked again here; this relies on the check in OpenPopupPanel for the
        // same cardIndex.
        Singleton<DataManager>.Get().Coin -= cardPrice[cardIndex];
        ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin);
        itembtn[cardIndex].interactable = false;
        itemsoldout[cardIndex].SetActive(true);
        Singleton<DataManager>.Get().StoreCardSoldOut[cardIndex] = true;
        ES3.Save<bool[]>("StoreCardSoldOut", Singleton<DataManager>.Get().StoreCardSoldOut);
        // The bought card adds one to the player's count for that card id, which is then saved.
        Singleton<DataManager>.Get().DinosaurCardCount[cardId[cardIndex]]++;
        ES3.Save<int[]>("DinosaurCardCount", Singleton<DataManager>.Get().DinosaurCardCount);
        Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Tips, TipsType.TipsType_PurchaseSuccess);
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCard);
    }

    private void Refresh()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // With rerolls left, the reroll runs only in the reward-video callback, using the same
        // guaranteed-slot rule as InitUI.
        if (Singleton<DataManager>.Get().StoreRefreshTimes > 0)
            SingletonMonoBehaviour<AdManager>.Get().PlayRewardVideo(()=> 
            {
                var sureSSRSlot = Random.Range(0, 4);
                var sureSSRCardId = Random.Range(74, 80);
                for (int i = 0; i < cardId.Length; i++)
                {
                    if (i == sureSSRSlot)
                    {
                        cardId[i] = sureSSRCardId;
                        cardPrice[i] = (int)(Singleton<DataManager>.Get().DinosaurRecyclePrice[7] * 1.5f);
                    }
                    else
                    {
                        cardId[i] = Random.Range(0, 80);
                        cardPrice[i] = (int)(Singleton<DataManager>.Get().DinosaurRecyclePrice[Singleton<DataManager>.Get().DinosaurDatas[cardId[i]].QualityNumber - 1] * 1.5f);
                    }
                    // A reroll clears every sold-out flag, so all four slots can be bought again.
                    cardSoldOut[i] = false;
                    itembtn[i].interactable = true;
                    itemimage[i].sprite = Singleton<DataManager>.Get().DinosaurDatas[cardId[i]].Card;
                    itemprice[i].text = cardPrice[i].ToString();
                    itemsoldout[i].SetActive(false);
                }
                // Each reroll spends one of the day's budget; at zero, the reset button only plays
                // its sound.
                Singleton<DataManager>.Get().StoreRefreshTimes--;
                ES3.Save<int>("StoreRefreshTimes", Singleton<DataManager>.Get().StoreRefreshTimes);
                times.text = Singleton<DataManager>.Get().StoreRefreshTimes + "/10";

                Singleton<DataManager>.Get().StoreCardId = cardId;
                ES3.Save<int[]>("StoreCardId", Singleton<DataManager>.Get().StoreCardId);
                Singleton<DataManager>.Get().StoreCardSoldOut = cardSoldOut;
                ES3.Save<bool[]>("StoreCardSoldOut", Singleton<DataManager>.Get().StoreCardSoldOut);
            });
    }
}
