/*
 * Creates views from prefabs under UI/ on the persistent canvas and reuses them. Most types keep
 * one cached instance in views. A type whose PreCreateView call passed isCache false gets a pool,
 * and CreateView reuses any inactive entry before making another. Each new view is bound and
 * hidden before CreateView opens it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 界面管理: 每种界面创建一次后复用; 列表项 (卡片、关卡) 放在对象池里, 每个用一个实例。
/// </summary>
public class UIManager
{
    public UIData UIData = new UIData();
    public Transform Canvas;

    private Dictionary<UI_Type_Enum, BaseView> views = new Dictionary<UI_Type_Enum, BaseView>();
    private Dictionary<UI_Type_Enum, List<BaseView>> pools = new Dictionary<UI_Type_Enum, List<BaseView>>();
    private int loaderId;

    public UIManager()
    {
        // The scene must hold an object named Canvas on the first Get; DontDestroyOnLoad keeps it
        // across scene loads.
        Canvas = GameObject.Find("Canvas").transform;
        Object.DontDestroyOnLoad(Canvas.gameObject);
    }

    /// <summary>
    /// 创建并隐藏界面; isCache 为 false 时每次新建一个放进对象池
    /// </summary>
    public BaseView PreCreateView(UI_Type_Enum type, bool isCache = true)
    {
        // The bool test on cached drops views destroyed with Destroy(false).
        if (isCache && views.TryGetValue(type, out var cached) && cached)
            return cached;
        // E_Map loads "UI/MapView".
        var prefab = Resources.Load<GameObject>("UI/" + type.ToString().Substring(2) + "View");
        var view = Object.Instantiate(prefab, Canvas).GetComponent<BaseView>();
        view.Bind();
        view.OnPreCreateView(++loaderId);
        if (isCache)
            views[type] = view;
        else
        {
            if (!pools.ContainsKey(type))
                pools[type] = new List<BaseView>();
            pools[type].Add(view);
        }
        return view;
    }

    public BaseView CreateView(UI_Type_Enum type)
    {
        return CreateView<BaseView>(type);
    }

    /// <summary>
    /// 打开界面; 已打开的再次 OnInit, 列表项取池中未使用的一个
    /// </summary>
    public T CreateView<T>(UI_Type_Enum type) where T : BaseView
    {
        // Once a type has a pool, it never uses the views dictionary. The (T) cast throws if the
        // component is not a T.
        var view = pools.TryGetValue(type, out var pool)
            ? pool.Find(item => !item.gameObject.activeSelf) ?? PreCreateView(type, false)
            : PreCreateView(type);
        view.Open();
        return (T)view;
    }
}
