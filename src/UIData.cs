/*
 * Loads the shared UI sprites, one material and the effect prefabs from Resources once, when
 * UIManager constructs its UIData. UI_SkillName enumerates its string one character at a time,
 * giving 16 sprites; DinosaurData.SkillImage indexes into them.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 界面共用的资源
/// </summary>
public class UIData
{
    #region 图片
    /// <summary>
    /// 技能名的字, 每两个一个技能: 撕咬 冲撞 甩尾 践踏 喷火 毒液 怒吼 雷霆
    /// </summary>
    public Sprite[] UI_SkillName = "撕咬冲撞甩尾践踏喷火毒液怒吼雷霆".Select(word => Resources.Load<Sprite>("UI/SkillName/" + word)).ToArray();
    public Sprite UI_Reward_5Times = Resources.Load<Sprite>("UI/UI_Reward_5Times");
    public Sprite UI_Reward_10Times = Resources.Load<Sprite>("UI/UI_Reward_10Times");
    public Sprite UI_SignIn_Text_Gain = Resources.Load<Sprite>("UI/UI_SignIn_Text_Gain");
    public Sprite UI_SignIn_Text_Gain_Ad = Resources.Load<Sprite>("UI/UI_SignIn_Text_Gain_Ad");
    public Sprite UI_SignIn_Text_Gained = Resources.Load<Sprite>("UI/UI_SignIn_Text_Gained");
    #endregion

    public Material Mat_UI_DisableState = Resources.Load<Material>("Materials/Mat_UI_DisableState");

    #region 特效
    public GameObject Fx_Reward = Resources.Load<GameObject>("Fx/Fx_Reward");
    public GameObject Fx_Tips = Resources.Load<GameObject>("Fx/Fx_Tips");
    #endregion
}
