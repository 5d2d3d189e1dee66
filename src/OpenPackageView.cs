/*
 * Pack-opening view. OpenPackageViewAction forwards the OpenPackage notification's pack index and
 * card ids to OpenPackage, which sets the title and fills one child of cards per drawn card. One
 * second later, and again on close, it sends OnGuideNotifycation to the registered handlers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 开卡包: 显示卡包名和抽到的卡; 显示后和关闭时通知引导。
/// </summary>
public class OpenPackageView : BaseView
{
    private Text title;
    private Transform cards;
    private Button closebtn;

    private void Awake()
    {
        title = GetChildComponent<Text>("root/title");
        cards = GetChild("root/cards").transform;
        closebtn = GetChildComponent<Button>("root/closebtn");
        closebtn.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
            // Destroy() with its defaults keeps the view cached and runs CloseView, which reaches
            // OnClose below.
            Destroy();
        });
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(OpenPackageViewAction));
    }

    public void OpenPackage(int packageIndex, int[] cardIds)
    {
        title.text = Singleton<DataManager>.Get().CardPackageName[packageIndex];
        for (int i = 0; i < cardIds.Length; i++)
        {
            // cards needs at least as many children as there are ids; GetCardPackageReward returns
            // five.
            cards.GetChild(i).GetComponent<Image>().sprite = Singleton<DataManager>.Get().DinosaurDatas[cardIds[i]].Card;
            GetChildComponent<Text>("name", cards.GetChild(i).gameObject).text = Singleton<DataManager>.Get().DinosaurDatas[cardIds[i]].Name;
        }
        // A coroutine needs an active object, and the view is active here because UINotify
        // delivers only to active views.
        StartCoroutine(OnCardsShown());
    }

    private IEnumerator OnCardsShown()
    {
        yield return new WaitForSeconds(1);
        Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideNotifycation);
    }

    public override void OnClose()
    {
        base.OnClose();
        Singleton<UINotify>.Get().SendNotification(UIEvent.OnGuideNotifycation);
    }
}
