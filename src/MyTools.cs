using System;
using UnityEngine;

public static class MyTools
{
    /// <summary>
    /// 挂到父节点下, 并清掉本地位置、旋转、缩放
    /// </summary>
    public static void AddChild_ClearAll(Transform child, Transform parent)
    {
        child.SetParent(parent, false);
        child.localPosition = Vector3.zero;
        child.localEulerAngles = Vector3.zero;
        child.localScale = Vector3.one;
    }

    /// <summary>
    /// 秒数转 "hh:mm:ss"
    /// </summary>
    public static string ParseSecondsToHHMMSS(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
    }

    /// <summary>
    /// 距离明天零点的秒数
    /// </summary>
    public static int GetSecondsUntilNextDay()
    {
        return (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds;
    }

    /// <summary>
    /// 今天是第几天 (从公元 1 年 1 月 1 日算起), 不同年份的同一天也不相同
    /// </summary>
    public static int GetDayNumber()
    {
        return (DateTime.Today - DateTime.MinValue).Days;
    }
}
