/*
 * Base class for every view. UIManager instantiates the prefab, calls Bind once and hides it with
 * OnPreCreateView, then calls Open on each showing, which raises the view to the top of the canvas
 * and runs OnInit. Closing goes through Destroy, which hides the view, runs OnClose and the
 * one-shot close callback, and removes the GameObject only when caching is off.
 */
using System;
using UnityEngine;

/// <summary>
/// 所有界面的基类: UIManager 创建时绑定一次, 每次打开调用 OnInit; 子节点按路径查找。
/// </summary>
public class BaseView : MonoBehaviour
{
    /// <summary>
    /// 界面关闭时执行一次, 可以在其中再次打开本界面
    /// </summary>
    public Action OnCloseAction;

    #region 生命周期
    /// <summary>
    /// Called once per instance; a second call would register a second handler with UINotify.
    /// </summary>
    internal void Bind()
    {
        ViewBind();
    }

    /// <summary>
    /// The view is activated before OnInit, and being active is also what UINotify checks before it
    /// delivers a notification.
    /// </summary>
    internal void Open()
    {
        ShowView();
        OnInit();
    }

    protected virtual void ViewBind()
    {
    }

    /// <summary>
    /// 按名字创建事件处理类, 之后本界面打开时收到它处理的通知
    /// </summary>
    protected void RegisterAction(string actionName)
    {
        // Type.GetType with a bare class name finds only types without a namespace; callers pass
        // nameof(...) so the name matches the class.
        var action = (BaseViewAction)Activator.CreateInstance(Type.GetType(actionName));
        action.View = this;
        Singleton<UINotify>.Get().Register(action);
    }

    protected virtual void OnInit()
    {
    }

    /// <summary>
    /// 预创建的界面先隐藏, 等 CreateView 打开
    /// </summary>
    public virtual void OnPreCreateView(int loaderId)
    {
        gameObject.SetActive(false);
    }

    public virtual void ShowView()
    {
        gameObject.SetActive(true);
        // The last sibling is drawn above the other views on the canvas.
        transform.SetAsLastSibling();
    }

    public virtual void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 先隐藏, 再执行关闭回调
    /// </summary>
    public virtual void CloseView()
    {
        HideView();
        OnClose();
        // The callback is cleared before it runs, so a callback that reopens this view and sets a
        // new OnCloseAction keeps the new one.
        var action = OnCloseAction;
        OnCloseAction = null;
        action?.Invoke();
    }

    public virtual void OnClose()
    {
    }

    /// <summary>
    /// isCache: 只关闭, 留着下次打开; 否则销毁。second: 执行关闭回调, 预创建后回收的不执行
    /// </summary>
    public void Destroy(bool isCache = true, bool second = true)
    {
        if (second)
            CloseView();
        else
            HideView();
        // This resolves to Object.Destroy, which is deferred; afterwards UIManager sees the cached
        // reference as null and builds a new view.
        if (!isCache)
            Destroy(gameObject);
    }

    public void DestroyImmediate()
    {
        DestroyImmediate(gameObject);
    }
    #endregion

    #region 查找子节点
    public GameObject GetChild(string path, bool includeInactive)
    {
        return GetChild(path, null, includeInactive);
    }

    /// <summary>
    /// path 从本界面或 parent 算起; 隐藏的子节点也能找到
    /// </summary>
    public GameObject GetChild(string path, GameObject parent = null, bool includeInactive = false)
    {
        // Transform.Find takes a '/'-separated path and also finds inactive children; a null or
        // destroyed parent falls back to this view.
        var child = (parent ? parent.transform : transform).Find(path);
        if (!child)
        {
            Debug.LogError(name + " 找不到子节点 " + path);
            return null;
        }
        return child.gameObject;
    }

    public T GetChildComponent<T>(string path, bool includeInactive)
    {
        return GetChildComponent<T>(path, null, includeInactive);
    }

    public T GetChildComponent<T>(string path, GameObject parent = null, bool includeInactive = false)
    {
        var child = GetChild(path, parent, includeInactive);
        // On a miss this returns default(T), which is null for component types.
        return child ? child.GetComponent<T>() : default;
    }
    #endregion
}
