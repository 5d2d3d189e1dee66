/// <summary>
/// 一场战斗的设置: 由选关填入, 由战斗界面读取。
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
{
    public GameMode GameMode;
    public bool IsGuiding;

    #region 敌人
    public string EnemyName;
    public int EnemyReward;
    /// <summary>
    /// Parallel to EnemyCardCount, like MapData.CardId and CardCount; PrepareView displays
    /// EnemyName and EnemyPower.
    /// </summary>
    public int[] EnemyCardId;
    public int[] EnemyCardCount;
    public int EnemyPower;
    public int EnemyIndex;
    #endregion
}
