/*
 * Lets the player pick one of the card packs under root/items, confirm in a popup and pay coins to
 * open it. Clicking a pack runs OpenPopupPanel, which checks the coin balance against that pack's
 * price, stores the index in packageIndex and fills the popup. The popup's confirm button then
 * calls Buy, which reads packageIndex, so Buy acts on whichever pack OpenPopupPanel last accepted.
 * OnGuideNotifycation drives the same methods from the tutorial step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardPackageView : BaseView
{
    private Button closebtn;

    private GameObject popup;
    private Text title;
    private Image icon;
    private Button popupconfirmbtn;
    private Button popupclosebtn;

    private int packageIndex;
    private Button[] itembtn = new Button[4];
    private Image[] itemimage = new Image[4];
    private void Awake()
    {
        closebtn = this.GetChildComponent<Button>("root/closebtn");
        closebtn.onClick.AddListener(() =>
        {
            Destroy();
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateRedPoint);
        });

        var itemTF = GetChild("root/items").transform;
        for (int i = 0; i < itemTF.childCount; i++)
        {
            // Copies the loop variable so each listener captures its own index rather than the
            // final value of i.
            int temp = i;
            itembtn[i] = itemTF.GetChild(i).GetComponent<Button>();
            itembtn[i].onClick.AddListener(() =>
            {
                OpenPopupPanel(temp);
            });
            // The pack image is kept so the popup can reuse its sprite as its icon.
            itemimage[i] = this.GetChildComponent<Image>("pack", itembtn[i].gameObject);
        }

        popup = GetChild("popup", true);
        title = this.GetChildComponent<Text>("text", popup);
        icon = this.GetChildComponent<Image>("icon", popup);
        popupconfirmbtn = this.GetChildComponent<Button>("confirmbtn", popup);
        popupconfirmbtn.onClick.AddListener(() =>
        {
            Buy();
        });
        popupclosebtn = this.GetChildComponent<Button>("closebtn", popup);
        popupclosebtn.onClick.AddListener(() =>
        {
            ClosePopupPanel();
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(typeof(CardPackageViewAction).Name);
    }

    private void OpenPopupPanel(int index)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        // For example, with Coin 50 and a price of 100 the tip is shown, the popup stays closed
        // and packageIndex keeps its earlier value.
        if (Singleton<DataManager>.Get().Coin < Singleton<DataManager>.Get().CardPackagePrice[index])
        {
            Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Tips, TipsType.TipsType_DiamondIsNotEnough);
            return;
        }

        popup.SetActive(true);
        // Set only after the coin check passes, so Buy later charges for the pack shown in the
        // popup.
        packageIndex = index;
        title.text = string.Format("您确定花费{0}钻石购买{1}吗?", Singleton<DataManager>.Get().CardPackagePrice[packageIndex], Singleton<DataManager>.Get().CardPackageName[packageIndex]);
        icon.sprite = itemimage[packageIndex].sprite;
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
        // Subtracts the price of the stored pack, then saves the balance under the "Coin" key so
        // it persists.
        Singleton<DataManager>.Get().Coin -= Singleton<DataManager>.Get().CardPackagePrice[packageIndex];
        ES3.Save<int>("Coin", Singleton<DataManager>.Get().Coin);
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCoin);
        Singleton<FxManager>.Get().SpawnFx(Singleton<UIManager>.Get().UIData.Fx_Tips, TipsType.TipsType_PurchaseSuccess);
        // The open-package view is created before the OpenPackage notification carrying the pack
        // index and GetCardPackageReward's result is sent.
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_OpenPackage);
        Singleton<UINotify>.Get().SendNotification(UIEvent.OpenPackage, packageIndex, Singleton<DataManager>.Get().GetCardPackageReward(packageIndex));
        Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateCard);
    }

    public void OnGuideNotifycation()
    {
        // Guide step 0 opens the first pack's popup, still subject to the coin check, step 1 buys
        // the stored pack, and step 5 closes the view. Other steps do nothing.
        switch (Singleton<DataManager>.Get().GuideIndex)
        {
            case 0:
                OpenPopupPanel(0);
                break;
            case 1:
                Buy();
                break;
            case 5:
                Destroy();
                break;
        }
    }
}
