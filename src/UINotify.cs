/*
 * Delivers UI events to the registered view handlers in registration order, skipping any whose
 * view is destroyed or inactive.
 */
using System.Collections.Generic;

/// <summary>
/// 界面通知: 发给打开着的界面的事件处理类。
/// </summary>
public class UINotify
{
    private List<BaseViewAction> actions = new List<BaseViewAction>();

    public void Register(BaseViewAction action)
    {
        actions.Add(action);
    }

    public void SendNotification(UIEvent uiEvent, params object[] args)
    {
        // It loops over a copy, so a handler can open a view, and therefore register a new
        // handler, during delivery.
        foreach (var action in actions.ToArray())
        {
            if (action.View && action.View.gameObject.activeSelf)
                action.OnNotification(uiEvent, args);
        }
    }
}

/// <summary>
/// 界面的事件处理类, 由 RegisterAction 按类名创建
/// </summary>
public class BaseViewAction
{
    public BaseView View;

    public virtual void OnNotification(UIEvent uiEvent, object[] args)
    {
    }
}
