/*
 * Lazy singletons. Singleton<T> creates one T on the first Get. SingletonMonoBehaviour<T> adds T
 * to a new GameObject named after the type, kept with DontDestroyOnLoad, whenever it holds no live
 * instance.
 */
using UnityEngine;

/// <summary>
/// 普通单例: 第一次 Get 时创建唯一实例。
/// </summary>
public class Singleton<T> where T : new()
{
    private static T instance;

    public static T Get()
    {
        if (instance == null)
            instance = new T();
        return instance;
    }
}

/// <summary>
/// 组件单例: 场景中没有时, 挂在一个跨场景保留的新物体上。
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance => Get();

    public static T Get()
    {
        // Unity's bool test is also false for a destroyed object, so a destroyed instance gets
        // replaced.
        if (!instance)
        {
            var go = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(go);
            instance = go.AddComponent<T>();
        }
        return instance;
    }
}
