/*
 * Colors for map level numbers: passed, current and locked. Components run from 0 to 1, and alpha
 * defaults to 1.
 */
using UnityEngine;

/// <summary>
/// 界面用到的常量颜色
/// </summary>
public static class UIConstants
{
    #region 地图关卡数字颜色
    public static readonly Color Color_Map_Pass = new Color(1, 0.84f, 0.2f);
    public static readonly Color Color_Map_Current = Color.white;
    public static readonly Color Color_Map_Lock = new Color(0.5f, 0.5f, 0.5f);
    #endregion
}
