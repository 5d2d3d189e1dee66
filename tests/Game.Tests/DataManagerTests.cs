/*
 * Checks DataManager's battle arithmetic, pack rewards and save round-trips. Each test starts from
 * a fresh World. Where persistence matters, it resets again with keepSave, so a new DataManager
 * must rebuild its state only from what ES3 wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DataManagerTests
{
    [Fact]
    public void BattleIsWonByTheLargerAttackOverDefenceAndABonusCanTurnIt()
    {
        World.Reset();
        var data = World.Data;
        // 迅猛龙 (0) is the strongest common card, 棱齿龙 (9) the weakest.
        Assert.True(data.GetBattleResult(0, 0, 9, 0, out int damage));
        Assert.Equal(data.DinosaurDatas[0].Attack, damage);
        // With the sides swapped the call returns false, yet damage still holds card 0's attack,
        // so the out value is the winner's attack whichever side wins.
        Assert.False(data.GetBattleResult(9, 0, 0, 0, out damage));
        Assert.Equal(data.DinosaurDatas[0].Attack, damage);
        // A bonus of 50 gives card 9 an attack of Attack x 1.5, truncated by the int cast, and
        // that is enough to turn the loss into a win.
        Assert.True(data.GetBattleResult(9, 50, 0, 0, out damage));
        Assert.Equal((int)(data.DinosaurDatas[9].Attack * 1.5f), damage);
        // A tie is a loss.
        Assert.False(data.GetBattleResult(3, 10, 3, 10, out _));
    }

    [Fact]
    public void PackCardsAreAddedAndSaved()
    {
        World.Reset();
        // ToArray snapshots the counts before the pack opens, because opening it changes them.
        var before = World.Data.DinosaurCardCount.ToArray();
        var cards = World.Data.GetCardPackageReward(0);
        Assert.Equal(5, cards.Length);
        // Every card drawn from pack 0 has an id from 0 to 19.
        Assert.All(cards, id => Assert.InRange(id, 0, 19));
        // Keeping the save makes the loop below read counts reloaded from ES3, so it proves the
        // pack reward was saved.
        World.Reset(keepSave: true);
        // Each of the 80 ids must have grown by exactly its number of copies in the pack,
        // duplicates included.
        for (int id = 0; id < 80; id++)
            Assert.Equal(before[id] + cards.Count(c => c == id), World.Data.DinosaurCardCount[id]);
    }

    [Fact]
    public void ValuesSavedUnderTheViewsKeysComeBack()
    {
        World.Reset();
        // A new save has slots 0, 1 and 2 and enough coin for pack 0.
        Assert.Equal(new List<int> { 0, 1, 2 }, World.Data.DinosaurCardSlot);
        Assert.True(World.Data.Coin >= World.Data.CardPackagePrice[0]);
        var saved = new Dictionary<string, object>
        {
            ["Coin"] = 4321, ["GuideIndex"] = 7, ["MapIndex"] = 12, ["DinosaurCardCount"] = Enumerable.Repeat(2, 80).ToArray(),
            ["DailyRewardTime"] = 100, ["DailyRewardTimes"] = 3, ["TimeLimitedGiftTime"] = new DateTime(2026, 12, 1, 8, 30, 0),
            ["SignInRewardTime"] = 101, ["SignInRewardTimes"] = 4, ["NormalSignInReward"] = false, ["DoubleSignInReward"] = false,
            ["LotteryTime"] = 102, ["LotteryTimes"] = 6, ["FreeLottery"] = false,
            ["StoreRefreshTime"] = 103, ["StoreRefreshTimes"] = 8, ["StoreCardId"] = new[] { 75, 1, 2, 3 }, ["StoreCardSoldOut"] = new[] { true, false, true, false },
            ["BattleEnemyState"] = new[] { false, true, true, true, true, true }, ["BattleRewardProgress"] = 2,
        };
        // Each value is saved under the key that the DataManager field of the same name is loaded
        // from.
        foreach (var pair in saved)
            ES3.Save(pair.Key, pair.Value);
        World.Reset(keepSave: true);
        // Reflection reads the public field named after each key, so a key with no matching field
        // makes GetField return null and GetValue throw.
        foreach (var pair in saved)
            Assert.Equal(pair.Value, typeof(DataManager).GetField(pair.Key).GetValue(World.Data));
    }
}
