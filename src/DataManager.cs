/*
 * Holds the shared game data: progress read from the save with defaults, flags for the current run
 * only, tuning tables, and card and map tables parsed from text assets. Every field is filled by
 * an initializer, so the first Singleton<DataManager>.Get() reads the save and Resources in one
 * go. The methods compute battle outcome, pack draws, map reward and enemy power; of these, only
 * GetCardPackageReward writes to the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 卡牌配置, 每行一张, 见 Resources/Data/Dinosaur.txt
/// </summary>
public class DinosaurData
{
    public string Name;
    public string Quality;
    /// <summary>
    /// 品质 1 到 8
    /// </summary>
    public int QualityNumber;
    public int Attack;
    public int Defence;
    public int SkillType;
    /// <summary>
    /// 技能名每个字在 UIData.UI_SkillName 中的下标
    /// </summary>
    public int[] SkillImage;
    /// <summary>
    /// Loaded from Resources at "Card/&lt;Name&gt;"; a missing sprite gives null.
    /// </summary>
    public Sprite Card;
}

/// <summary>
/// 关卡配置, 每行一关, 见 Resources/Data/Map.txt
/// </summary>
public class MapData
{
    public string Name;
    /// <summary>
    /// 奖励卡 id 从 1 开始, 0 为没有奖励卡
    /// </summary>
    public int RewardCardId;
    /// <summary>
    /// Parallel to CardCount. GetEnemyPower reads three entries from each array, and a count of 1
    /// gives no bonus.
    /// </summary>
    public int[] CardId;
    public int[] CardCount;
}

/// <summary>
/// 游戏数据: 存档的值按界面保存时的键读回, 配置表从 Resources/Data 读取。
/// </summary>
public class DataManager
{
    #region 存档
    /// <summary>
    /// Each key is read once, when the object is constructed; an absent key gives the default
    /// shown, so a new player starts with 500 coins.
    /// </summary>
    public int Coin = ES3.Load("Coin", 500);
    public int GuideIndex = ES3.Load("GuideIndex", 0);
    public int MapIndex = ES3.Load("MapIndex", 0);
    /// <summary>
    /// One counter for each of the 80 card ids; a new save owns one copy each of cards 0, 1 and 2,
    /// matching the default slots.
    /// </summary>
    public int[] DinosaurCardCount = ES3.Load("DinosaurCardCount", Enumerable.Range(0, 80).Select(id => id < 3 ? 1 : 0).ToArray());
    public List<int> DinosaurCardSlot = ES3.Load("DinosaurCardSlot", new List<int> { 0, 1, 2 });
    public int DailyRewardTime = ES3.Load("DailyRewardTime", 0);
    public int DailyRewardTimes = ES3.Load("DailyRewardTimes", 0);
    public DateTime TimeLimitedGiftTime = ES3.Load("TimeLimitedGiftTime", DateTime.MinValue);
    public int SignInRewardTime = ES3.Load("SignInRewardTime", 0);
    public int SignInRewardTimes = ES3.Load("SignInRewardTimes", 0);
    public bool NormalSignInReward = ES3.Load("NormalSignInReward", true);
    public bool DoubleSignInReward = ES3.Load("DoubleSignInReward", true);
    public int LotteryTime = ES3.Load("LotteryTime", 0);
    public int LotteryTimes = ES3.Load("LotteryTimes", 10);
    public bool FreeLottery = ES3.Load("FreeLottery", true);
    public int StoreRefreshTime = ES3.Load("StoreRefreshTime", 0);
    public int StoreRefreshTimes = ES3.Load("StoreRefreshTimes", 10);
    public int[] StoreCardId = ES3.Load("StoreCardId", new int[4]);
    public bool[] StoreCardSoldOut = ES3.Load("StoreCardSoldOut", new bool[4]);
    public bool[] BattleEnemyState = ES3.Load("BattleEnemyState", new[] { true, true, true, true, true, true });
    public int BattleRewardProgress = ES3.Load("BattleRewardProgress", 0);
    #endregion

    #region 本次运行
    /// <summary>
    /// These flags are not saved and start as false or 0 on every launch.
    /// </summary>
    public bool StoreRefresh;
    public bool RefreshMapView;
    public bool ForceDefeat;
    /// <summary>
    /// 地图连胜次数
    /// </summary>
    public int VictoryCount;
    #endregion

    #region 配置
    /// <summary>
    /// 每多一张同名卡, 攻防增长的比例, 按品质
    /// </summary>
    public float[] DinosaurCardQualityRatio = { 0.05f, 0.06f, 0.07f, 0.08f, 0.09f, 0.1f, 0.11f, 0.12f };
    public int[] DinosaurRecyclePrice = { 20, 40, 80, 150, 300, 500, 800, 1200 };
    public int[] CardPackagePrice = { 300, 800, 1500, 3000 };
    public string[] CardPackageName = { "普通卡包", "高级卡包", "稀有卡包", "传说卡包" };
    /// <summary>
    /// 转盘八格的累计概率
    /// </summary>
    public float[] LotteryRatio = { 0.08f, 0.13f, 0.25f, 0.45f, 0.65f, 0.75f, 0.8f, 1f };

    /// <summary>
    /// Columns are name, quality label, quality number, attack, defence, skill type and a comma
    /// list of skill indices. The row's position is the card id.
    /// </summary>
    public DinosaurData[] DinosaurDatas = ReadTable("Dinosaur").Select(row => new DinosaurData
    {
        Name = row[0],
        Quality = row[1],
        QualityNumber = int.Parse(row[2]),
        Attack = int.Parse(row[3]),
        Defence = int.Parse(row[4]),
        SkillType = int.Parse(row[5]),
        SkillImage = Numbers(row[6]),
        Card = Resources.Load<Sprite>("Card/" + row[0]),
    }).ToArray();

    /// <summary>
    /// The row's position is the map index compared with MapIndex.
    /// </summary>
    public MapData[] MapDatas = ReadTable("Map").Select(row => new MapData
    {
        Name = row[0],
        RewardCardId = int.Parse(row[1]),
        CardId = Numbers(row[2]),
        CardCount = Numbers(row[3]),
    }).ToArray();
    #endregion

    #region 配置表
    private static string[][] ReadTable(string name)
    {
        // Trim removes the '\r' of CRLF files, and lines that are blank or start with '#' are
        // skipped. Columns are split on single spaces, so two spaces in a row give an empty column
        // and int.Parse then throws.
        return Resources.Load<TextAsset>("Data/" + name).text.Split('\n')
            .Select(line => line.Trim())
            .Where(line => line != "" && !line.StartsWith("#"))
            .Select(line => line.Split(' '))
            .ToArray();
    }

    private static int[] Numbers(string list)
    {
        // "1,2,3" gives {1,2,3}; an empty item throws a FormatException.
        return list.Split(',').Select(int.Parse).ToArray();
    }
    #endregion

    public int GetDinosaurDefence(int id)
    {
        return DinosaurDatas[id].Defence;
    }

    /// <summary>
    /// 双方攻防按各自的加成百分比增长; 我方攻击减敌方防御大于敌方攻击减我方防御则我方胜, 伤害为胜方的攻击
    /// </summary>
    public bool GetBattleResult(int myId, float myRatio, int enemyId, float enemyRatio, out int damage)
    {
        // The ratios are percentages: myRatio 10 multiplies attack and defence by 1.1.
        float myAttack = DinosaurDatas[myId].Attack * (1 + myRatio / 100);
        float myDefence = DinosaurDatas[myId].Defence * (1 + myRatio / 100);
        float enemyAttack = DinosaurDatas[enemyId].Attack * (1 + enemyRatio / 100);
        float enemyDefence = DinosaurDatas[enemyId].Defence * (1 + enemyRatio / 100);
        // With 100/50 against 80/60 and no bonus, 100 − 60 = 40 beats 80 − 50 = 30, so the result
        // is a victory with damage 100. Equal margins count as a defeat.
        bool victory = myAttack - enemyDefence > enemyAttack - myDefence;
        damage = (int)(victory ? myAttack : enemyAttack);
        return victory;
    }

    /// <summary>
    /// 开卡包: 五张卡, 卡包越好能抽到的品质越高; 抽到的卡加入背包并存档
    /// </summary>
    public int[] GetCardPackageReward(int index)
    {
        var cards = new int[5];
        for (int i = 0; i < cards.Length; i++)
        {
            // The int Range excludes its upper bound: index 0 draws ids 0–19 and index 3 draws
            // 0–79, so index must stay within 0..3. Duplicate ids are possible.
            cards[i] = UnityEngine.Random.Range(0, 20 * (index + 1));
            DinosaurCardCount[cards[i]]++;
        }
        // Only the card counts are saved here; the coin price is not deducted in this method.
        ES3.Save("DinosaurCardCount", DinosaurCardCount);
        return cards;
    }

    /// <summary>
    /// 当前关卡的钻石奖励, 关卡越往后越多
    /// </summary>
    public int GetMapReward()
    {
        // MapIndex 3 gives 50 + 30 = 80.
        return 50 + MapIndex * 10;
    }

    /// <summary>
    /// 当前关卡三张卡的攻防之和, 按同名卡加成增长
    /// </summary>
    public int GetEnemyPower()
    {
        var map = MapDatas[MapIndex];
        float power = 0;
        // Only the first three cards are used, so every map row needs at least three.
        for (int i = 0; i < 3; i++)
        {
            var card = DinosaurDatas[map.CardId[i]];
            // Attack 100 and defence 50 at quality 3 (0.07) with 2 copies give 150 × 1.07 = 160.5.
            power += (card.Attack + card.Defence) * (1 + DinosaurCardQualityRatio[card.QualityNumber - 1] * (map.CardCount[i] - 1));
        }
        return (int)power;
    }
}
