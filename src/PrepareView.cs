/*
 * Pre-battle view. OnInit shows the enemy name and power held by GameManager, so those fields must
 * be filled before the view opens. The fight button opens the game view on the persistent canvas,
 * loads scene_game and closes this view.
 */
using UnityEngine.UI;

/// <summary>
/// 战前: 显示敌人名字和战力, 开战进入战斗。
/// </summary>
public class PrepareView : BaseView
{
    private Text enemyname;
    private Text power;
    private Button fightbtn;

    private void Awake()
    {
        enemyname = GetChildComponent<Text>("root/name");
        power = GetChildComponent<Text>("root/power");
        fightbtn = GetChildComponent<Button>("root/fightbtn");
        fightbtn.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySound(Audio_Type_Enum.Audio_Type_Click);
            Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Game);
            Singleton<LoadingManager>.Get().LoadNextScene("scene_game");
            Destroy();
        });
    }

    protected override void OnInit()
    {
        enemyname.text = SingletonMonoBehaviour<GameManager>.Get().EnemyName;
        power.text = "战力 " + SingletonMonoBehaviour<GameManager>.Get().EnemyPower;
    }
}
