/*
 * Spawns effect prefabs on the UIManager canvas and destroys each one 1.5 seconds later. The tips
 * overload writes the message chosen by TipsType into the effect's child named text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面特效: 显示在画布最上层, 过一会儿自动移除。
/// </summary>
public class FxManager
{
    private string[] tips = { "钻石不足", "购买成功", "今天不能领取这一天的奖励" };

    public GameObject SpawnFx(GameObject prefab)
    {
        var fx = Object.Instantiate(prefab, Singleton<UIManager>.Get().Canvas);
        Object.Destroy(fx, 1.5f);
        return fx;
    }

    /// <summary>
    /// 提示文字特效
    /// </summary>
    public void SpawnFx(GameObject prefab, TipsType type)
    {
        SpawnFx(prefab).transform.Find("text").GetComponent<Text>().text = tips[(int)type];
    }
}
