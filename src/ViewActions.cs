/// <summary>
/// 各界面的事件处理类, 把通知转给自己的界面
/// </summary>
public class GameViewAction : BaseViewAction
{
    /// <summary>
    /// Each handler casts View to its own view type, so only that view may register it; events that
    /// do not match are ignored.
    /// </summary>
    public override void OnNotification(UIEvent uiEvent, object[] args)
    {
        if (uiEvent == UIEvent.OnGuideNotifycation)
            ((GameView)View).OnGuideNotifycation();
    }
}

public class CardPackageViewAction : BaseViewAction
{
    public override void OnNotification(UIEvent uiEvent, object[] args)
    {
        if (uiEvent == UIEvent.OnGuideNotifycation)
            ((CardPackageView)View).OnGuideNotifycation();
    }
}

public class MapViewAction : BaseViewAction
{
    public override void OnNotification(UIEvent uiEvent, object[] args)
    {
        switch (uiEvent)
        {
            case UIEvent.OnGuideNotifycation:
                ((MapView)View).OnGuideNotifycation();
                break;
            // 选了关卡后关闭地图
            case UIEvent.CloseView:
                // Destroy() with its defaults hides the map and runs its close callback, but keeps
                // it cached for reuse.
                View.Destroy();
                break;
        }
    }
}

public class GuideViewAction : BaseViewAction
{
    public override void OnNotification(UIEvent uiEvent, object[] args)
    {
        switch (uiEvent)
        {
            case UIEvent.OnGuideNotifycation:
                ((GuideView)View).OnGuideNotifycation();
                break;
            case UIEvent.CloseGuide:
                // Closes the guide the same way; a later CreateView(E_Guide) reuses this instance.
                View.Destroy();
                break;
        }
    }
}

/// <summary>
/// 祈星抽暂不处理通知
/// </summary>
public class LotteryViewAction : BaseViewAction
{
}

/// <summary>
/// 签到暂不处理通知
/// </summary>
public class SignInViewAction : BaseViewAction
{
}

public class MenuViewAction : BaseViewAction
{
    public override void OnNotification(UIEvent uiEvent, object[] args)
    {
        // This reaches the menu only while its view is open.
        if (uiEvent == UIEvent.UpdateCoin)
            ((MenuView)View).UpdateCoin();
    }
}

public class OpenPackageViewAction : BaseViewAction
{
    public override void OnNotification(UIEvent uiEvent, object[] args)
    {
        // args must hold the pack index and the drawn card ids, in that order, as int and int[].
        if (uiEvent == UIEvent.OpenPackage)
            ((OpenPackageView)View).OpenPackage((int)args[0], (int[])args[1]);
    }
}
