/*
 * Shows the level map as a scroll list. The first init after pre-creation builds one MapItemView
 * per level, and later inits refresh only the two items around the current level when flagged.
 * Each init then scrolls the current level into view. Update feeds the scroll offset to the
 * background material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapView : BaseView
{
    private ScrollRect scroll;
    private Button closebtn;
    private Material bg;

    /// <summary>
    /// Set by pre-creation so the next OnInit builds the items; cleared on that build so later
    /// inits reuse them.
    /// </summary>
    private bool requaireRefreshUI;
    private List<MapItemView> mapItemViews = new List<MapItemView>();

    private void Awake()
    {
        scroll = GetChildComponent<ScrollRect>("root", true);
        closebtn = GetChildComponent<Button>("closebtn", true);
        closebtn.onClick.AddListener(() =>
        {
            Destroy(true, true);
            Singleton<UINotify>.Get().SendNotification(UIEvent.UpdateRedPoint);
        });
        bg = GetChildComponent<Image>("bg", true).material;
    }

    private void Update()
    {
        // A content y of 32600 gives _Y -32.6.
        bg.SetFloat("_Y", -scroll.content.anchoredPosition.y / 1000f);
    }

    protected override void ViewBind()
    {
        base.ViewBind();
        RegisterAction(nameof(MapViewAction));
    }

    public override void OnPreCreateView(int loaderId)
    {
        requaireRefreshUI = true;
        base.OnPreCreateView(loaderId);
    }

    protected override void OnInit()
    {
        if (requaireRefreshUI)
        {
            requaireRefreshUI = false;
            for (var i = 0; i < Singleton<DataManager>.Get().MapDatas.Length; i++)
            {
                // Items are added in index order, so mapItemViews[k] is level k.
                var item = Singleton<UIManager>.Get().CreateView<MapItemView>(UI_Type_Enum.E_MapItem);
                MyTools.AddChild_ClearAll(item.transform, scroll.content);
                item.InitUI(i);
                mapItemViews.Add(item);
            }
        }
        //此处取巧未刷新地图的ui
        if (Singleton<DataManager>.Get().RefreshMapView)
        {
            Singleton<DataManager>.Get().RefreshMapView = false;
            // Requires MapIndex of at least 1; after one level is cleared, only the previous and
            // the new current items change state.
            mapItemViews[Singleton<DataManager>.Get().MapIndex - 1].UpdateUI();
            mapItemViews[Singleton<DataManager>.Get().MapIndex].UpdateUI();
        }
        //滚动到当前关卡
        scroll.content.anchoredPosition = Singleton<DataManager>.Get().MapIndex >= 145 ? Vector3.up * -34912 : Vector3.up * (37600 - Singleton<DataManager>.Get().MapIndex * 500);
        // Scrolling is on only while the view is open, because OnClose turns it off.
        scroll.enabled = true;

        if (Singleton<DataManager>.Get().GuideIndex == 20)
        {
            Singleton<UINotify>.Get().SendNotification(UIEvent.CloseGuide);
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        scroll.enabled = false;
    }


    #region 收到通知事件
    /// <summary>
    /// 引导指向此UI
    /// </summary>
    public void OnGuideNotifycation()
    {
        switch (Singleton<DataManager>.Get().GuideIndex)
        {
            case 15:
                mapItemViews[0].Select();
                break;
            case 19:
                Destroy(true, true);
                break;
        }
    }
    #endregion
}
