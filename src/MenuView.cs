/*
 * Main menu view. Awake wires each child of btns to open the view whose enum name is E_ plus the
 * button's name. Each OnInit refreshes the coin text and opens the guide while GuideIndex is below
 * 24 and no guide is running; MenuViewAction refreshes the coins on UpdateCoin.
 */
using System;
using UnityEngine.UI;

/// <summary>
/// 主菜单: 显示钻石, 每个按钮打开一个界面; 新手引导没做完又没在进行时, 打开引导。
/// </summary>
public class MenuView : BaseView
{
    private Text coin;

    private void Awake()
    {
        coin = GetChildComponent<Text>("top/coin");
        var btns = GetChild("btns").transform;
        for (int i = 0; i < btns.childCount; i++)
        {
            // 按钮名是界面类型去掉 E_
            var type = (UI_Type_Enum)Enum.Parse(typeof(UI_Type_Enum), "E_" + btns.GetChild(i).name);
            // type is declared inside the loop, so each listener captures its own value.
            btns.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
                Singleton<UIManager>.Get().CreateView(type);
            });
        }
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(MenuViewAction));
    }

    protected override void OnInit()
    {
        UpdateCoin();
        if (Singleton<DataManager>.Get().GuideIndex < 24 && !SingletonMonoBehaviour<GameManager>.Get().IsGuiding)
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Guide);
    }

    public void UpdateCoin()
    {
        coin.text = Singleton<DataManager>.Get().Coin.ToString();
    }
}
