/*
 * Renders one level marker on the scrolling map from its index and the player's progress,
 * MapIndex. Levels before MapIndex show as passed, the current one as selectable with looping flag
 * animations, and later ones as locked. InitUI sets position, text and reward once, and UpdateUI
 * reapplies only the parts that depend on MapIndex. Select sends the current level's battle data
 * to GameManager and opens the prepare view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapItemView : BaseView
{
    private Image line;
    private GameObject select;
    private Transform selectfx;
    private Transform selectmark;
    private Button selectbtn;
    private Image bg;
    private GameObject pass;
    private GameObject lockobj;
    private Text num;
    private Text mapname;
    private GameObject reward;
    private Image cardicon;
    private Text cardquality;
    private Text cardname;

    /// <summary>
    /// Zero-based level position, set by InitUI and reused by UpdateUI.
    /// </summary>
    private int index;

    private void Awake()
    {
        line = GetChildComponent<Image>("line", true);
        select = GetChild("select", true);
        selectfx = GetChild("fx", select, true).transform;
        selectmark = GetChild("mark", select, true).transform;
        selectbtn = GetChildComponent<Button>("selectbtn", true);
        selectbtn.onClick.AddListener(() =>
        {
            Select();
        });
        bg = selectbtn.GetComponent<Image>();
        pass = GetChild("pass", true);
        lockobj = GetChild("lock", true);
        num = GetChildComponent<Text>("num", true);
        mapname = GetChildComponent<Text>("name", true);
        reward = GetChild("reward", true);
        cardicon = GetChildComponent<Image>("card", reward, true);
        cardquality = GetChildComponent<Text>("quality", reward, true);
        cardname = GetChildComponent<Text>("name", reward, true);
    }

    public void InitUI(int index)
    {
        this.index = index;
        // Items zigzag 200 units left for even indexes and right for odd ones, rising 500 per
        // level from -37250; index 3 sits at (200, -35750).
        transform.localPosition = new Vector3(((index % 2 == 0) ? -1 : 1) * 200, -37250) + Vector3.up * 500 * index;

        line.gameObject.SetActive(index != 149);
        // A connecting segment shows normally only once its level is passed; the current level's
        // segment stays greyed with the disabled material.
        line.material = (index < Singleton<DataManager>.Get().MapIndex ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState);
        // Tilts the segment to -130 degrees on even items and -50 on odd ones so it follows the
        // zigzag.
        line.transform.localEulerAngles = index % 2 == 0 ? Vector3.forward * -130 : Vector3.forward * -50;
        //地图旗子转动
        select.SetActive(index == Singleton<DataManager>.Get().MapIndex);
        if (index == Singleton<DataManager>.Get().MapIndex)
        {
            // Both tweens loop forever: a full turn every 30 seconds and a half-second bob of the
            // mark.
            selectfx.DORotate(Vector3.forward * -360f, 30, RotateMode.Fast).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            selectmark.DOLocalMoveY(320, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }
        //按钮贴图 开始按钮
        selectbtn.interactable = index == Singleton<DataManager>.Get().MapIndex;
        // The button keeps its normal look for passed and current levels and uses the disabled
        // material only for later ones.
        bg.material = (index <= Singleton<DataManager>.Get().MapIndex ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState);
        pass.SetActive(index < Singleton<DataManager>.Get().MapIndex);
        lockobj.SetActive(index > Singleton<DataManager>.Get().MapIndex);
        //数字
        num.text = (index + 1).ToString();
        //数字颜色
        num.color = index < Singleton<DataManager>.Get().MapIndex ? UIConstants.Color_Map_Pass : index == Singleton<DataManager>.Get().MapIndex ? UIConstants.Color_Map_Current : UIConstants.Color_Map_Lock;
        //关卡名字
        mapname.text = Singleton<DataManager>.Get().MapDatas[index].Name;
        //关卡奖励
        if (Singleton<DataManager>.Get().MapDatas[index].RewardCardId != 0)
        {
            reward.SetActive(true);
            // Places the reward 265 units out on the same side as the item, 150 units up.
            reward.transform.localPosition = new Vector3(((index % 2 == 0) ? -1 : 1) * 265, 150);
            cardicon.sprite = Singleton<DataManager>.Get().DinosaurDatas[Singleton<DataManager>.Get().MapDatas[index].RewardCardId - 1].Card;
            cardquality.text = Singleton<DataManager>.Get().DinosaurDatas[Singleton<DataManager>.Get().MapDatas[index].RewardCardId - 1].Quality + "卡";
            cardname.text = Singleton<DataManager>.Get().DinosaurDatas[Singleton<DataManager>.Get().MapDatas[index].RewardCardId - 1].Name;
        }
    }

    /// <summary>
    /// The button is interactable only on the current level, so on a click the enemy data read at
    /// MapIndex matches this item. The enemy name still comes from this item's own label.
    /// </summary>
    public void Select()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
        SingletonMonoBehaviour<GameManager>.Get().GameMode = GameMode.GameMode_Map;
        SingletonMonoBehaviour<GameManager>.Get().EnemyName = mapname.text;
        SingletonMonoBehaviour<GameManager>.Get().EnemyReward = Singleton<DataManager>.Get().GetMapReward();
        SingletonMonoBehaviour<GameManager>.Get().EnemyCardId = Singleton<DataManager>.Get().MapDatas[Singleton<DataManager>.Get().MapIndex].CardId;
        SingletonMonoBehaviour<GameManager>.Get().EnemyCardCount = Singleton<DataManager>.Get().MapDatas[Singleton<DataManager>.Get().MapIndex].CardCount;
        SingletonMonoBehaviour<GameManager>.Get().EnemyPower = Singleton<DataManager>.Get().GetEnemyPower();

        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Prepare);
        Singleton<UINotify>.Get().SendNotification(UIEvent.CloseView);
    }

    /// <summary>
    /// Must follow InitUI, which sets index; position, number text, name and reward stay as InitUI
    /// left them.
    /// </summary>
    public void UpdateUI()
    {
        line.material = (index < Singleton<DataManager>.Get().MapIndex ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState);
        //地图旗子转动
        select.SetActive(index == Singleton<DataManager>.Get().MapIndex);
        if (index == Singleton<DataManager>.Get().MapIndex)
        {
            selectfx.DORotate(Vector3.forward * -360f, 30, RotateMode.Fast).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            selectmark.DOLocalMoveY(320, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        }
        //按钮贴图 开始按钮
        selectbtn.interactable = index == Singleton<DataManager>.Get().MapIndex;
        bg.material = (index <= Singleton<DataManager>.Get().MapIndex ? null : Singleton<UIManager>.Get().UIData.Mat_UI_DisableState);
        pass.SetActive(index < Singleton<DataManager>.Get().MapIndex);
        lockobj.SetActive(index > Singleton<DataManager>.Get().MapIndex);
        //数字颜色
        num.color = index < Singleton<DataManager>.Get().MapIndex ? UIConstants.Color_Map_Pass : index == Singleton<DataManager>.Get().MapIndex ? UIConstants.Color_Map_Current : UIConstants.Color_Map_Lock;
    }
}
