/// <summary>
/// 界面通知事件
/// </summary>
public enum UIEvent
{
    UpdateRedPoint,
    UpdateCoin,
    UpdateButton,
    UpdateCard,
    OpenPackage,
    OnGuideNotifycation,
    CloseView,
    CloseGuide,
}

/// <summary>
/// 界面类型, 预制体为 UI/ 下去掉 E_ 再加 View 的名字
/// </summary>
public enum UI_Type_Enum
{
    /// <summary>
    /// CreateView loads UI/&lt;name without E_&gt;View, e.g. E_Battle → UI/BattleView; menu buttons
    /// are named without the E_.
    /// </summary>
    E_Battle,
    E_CardInventory,
    E_CardItem,
    E_CardPackage,
    E_DailyReward,
    E_Game,
    E_Guide,
    E_Lottery,
    E_Map,
    E_MapItem,
    E_Menu,
    E_OpenPackage,
    E_Prepare,
    E_SignIn,
    E_Store,
    E_TimeLimitedGift,
    E_TimeLimitedPackage,
}

public enum Audio_Type_Enum
{
    /// <summary>
    /// The names double as clip paths, e.g. Audio/Audio_Type_Click.
    /// </summary>
    Audio_Type_Click,
    Audio_Type_Overlap,
}

public enum TipsType
{
    /// <summary>
    /// These values index FxManager.tips, so the order of both must match.
    /// </summary>
    TipsType_DiamondIsNotEnough,
    TipsType_PurchaseSuccess,
    TipsType_TodayIsNotSignInDay,
}

public enum GameMode
{
    GameMode_Map,
    GameMode_Battle,
}
