/*
 * Drives a startup loading screen: after a two-second notice it starts ads, then pre-creates a
 * series of views one per frame, raising a target progress by 1/16 after each stage. Update eases
 * the slider toward that target every frame. The slider's change listener, not the coroutine, ends
 * loading once the value reaches 0.99: it hands off to the menu scene and destroys this view, and
 * isComplete keeps that handoff to one call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingView : BaseView
{
    private GameObject notice;
    private Slider loading;
    /// <summary>
    /// Progress the slider eases toward, set in sixteen steps of 0.0625 from 0.0625 up to 1.
    /// </summary>
    private float targetValue;
    /// <summary>
    /// Set on the first crossing of 0.99 so later value changes above the threshold do not start a
    /// second handoff.
    /// </summary>
    private bool isComplete;

    private void Awake()
    {
        notice = GetChild("notice", true);
        loading = GetChildComponent<Slider>("bottom/slider", false);
        loading.onValueChanged.AddListener((value) =>
        {
            // Every target before the last is at most 0.9375, and Lerp never passes its target, so
            // 0.99 is reached only after targetValue becomes 1.
            if (value >= 0.99f && !isComplete)
            {
                StopCoroutine(PreLoad());
                isComplete = true;
                OnPreLoadFinished();
            }
        });
        StartCoroutine(PreLoad());
    }

    private void Update()
    {
        // Each frame closes a deltaTime share of the remaining gap, about 1.7 percent at 60 frames
        // per second, so the value approaches the target but never exactly equals it; this is why
        // completion tests 0.99 rather than 1.
        loading.value = Mathf.Lerp(loading.value, targetValue, Time.deltaTime);
    }

    private IEnumerator PreLoad()
    {
        yield return new WaitForSeconds(2);
        notice.SetActive(false);

        SingletonMonoBehaviour<AdManager>.Get().InitAd();

        yield return new WaitForEndOfFrame();
        //预热战斗
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Battle);

        yield return new WaitForEndOfFrame();
        targetValue = 0.0625f;
        //预热卡片对象80个
        var views = new System.Collections.Generic.List<BaseView>();
        // All 80 card items are created before any is destroyed, so that many instances exist at
        // the same time.
        for (int i = 0; i < 80; i++)
        {
            views.Add(Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_CardItem, false));
        }
        for (int i = 0; i < 80; i++)
        {
            views[i].Destroy(true, false);
        }

        // Each stage first waits for the end of a frame, spreading the creation work over separate
        // frames.
        yield return new WaitForEndOfFrame();
        targetValue = 0.125f;
        //预热仓库
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_CardInventory);

        yield return new WaitForEndOfFrame();
        targetValue = 0.1875f;
        //预热卡包
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_CardPackage);

        yield return new WaitForEndOfFrame();
        targetValue = 0.25f;
        //预热每日奖励
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_DailyReward);

        yield return new WaitForEndOfFrame();
        targetValue = 0.3125f;
        //预热游戏窗口
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Game);

        yield return new WaitForEndOfFrame();
        targetValue = 0.375f;
        //预热祈星抽
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Lottery);

        yield return new WaitForEndOfFrame();
        targetValue = 0.4375f;
        //预热地图关卡对象150个
        views.Clear();
        // As with the card items, all 150 map items are created before any is destroyed.
        for (int i = 0; i < 150; i++)
        {
            views.Add(Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_MapItem, false));
        }
        for (int i = 0; i < 150; i++)
        {
            views[i].Destroy(true, false);
        }

        yield return new WaitForEndOfFrame();
        targetValue = 0.5f;
        //预热地图
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Map);

        yield return new WaitForEndOfFrame();
        targetValue = 0.5625f;
        //预热菜单
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Menu);

        yield return new WaitForEndOfFrame();
        targetValue = 0.625f;
        //预热开始抽卡
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_OpenPackage);

        yield return new WaitForEndOfFrame();
        targetValue = 0.6875f;
        //预热前置窗口
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Prepare);

        yield return new WaitForEndOfFrame();
        targetValue = 0.75f;
        //预热签到
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_SignIn);

        yield return new WaitForEndOfFrame();
        targetValue = 0.8125f;
        //预热商店
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_Store);

        yield return new WaitForEndOfFrame();
        targetValue = 0.875f;
        //预热限时宝箱
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_TimeLimitedGift);

        yield return new WaitForEndOfFrame();
        targetValue = 0.9375f;
        //预热限时卡包
        Singleton<UIManager>.Get().PreCreateView(UI_Type_Enum.E_TimeLimitedPackage);

        yield return new WaitForEndOfFrame();
        // Only this last target lets the slider pass 0.99 and fire the completion listener.
        targetValue = 1;
    }

    private void OnPreLoadFinished()
    {
        Singleton<LoadingManager>.Get().LoadNextScene("scene_menu");

        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Menu);

        DestroyImmediate();
    }
}
