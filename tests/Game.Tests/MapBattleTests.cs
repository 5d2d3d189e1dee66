/*
 * Plays map and battle-mode fights end to end through the UI and checks the results in
 * DataManager, GameManager and the save. A map fight goes from the menu to the map, the current
 * stage's select button, then the prepare view's fight button. A win pays 50 plus 10 per stage
 * index, advances MapIndex and is saved. A defeat keeps the stage. VictoryCount and ForceDefeat
 * are set between the start of a fight and the skip, and read back as 0 and false after the
 * ending.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapBattleTests
{
    /// <summary>
    /// Ten copies each of cards 0 to 2 and none of the other 77 cards are enough to win, and they
    /// light fury mode on the player's card.
    /// </summary>
    private static readonly (string, object) StrongCards = ("DinosaurCardCount", new[] { 10, 10, 10 }.Concat(new int[77]).ToArray());

    /// <summary>From the menu: the map, its current stage, the prepare view's fight button.</summary>
    private static void FightCurrentStage()
    {
        World.Click("MenuView/btns/Map");
        World.Click("MapView/root/content/MapItemView/selectbtn");
        World.Click("PrepareView/root/fightbtn");
    }

    /// <summary>Skip shows once the first round's fight does.</summary>
    private static void Skip()
    {
        // Four simulated seconds pass the ready and round-number phases.
        PlayerLoop.Run(4);
        World.Click("GameView/fight/mid/skipbtn");
    }

    [Fact]
    public void TheMapShowsEachStagesStateAndChoosingTheCurrentOneSetsUpTheEnemy()
    {
        // MapIndex 5 makes index 5 the current stage: indices 0 to 4 are passed and 6 to 149 are
        // locked.
        World.Start(World.GuideDone, ("MapIndex", 5));
        World.Click("MenuView/btns/Map");
        var content = World.Node("MapView/root/content");
        var disabled = Singleton<UIManager>.Get().UIData.Mat_UI_DisableState;
        Assert.Equal(150, content.childCount);
        // The content scrolls 500 per stage down from 37600, here 37600 - 2500 = 35100.
        Assert.Equal(37600 - 5 * 500, content.localPosition.y);
        for (int i = 0; i < 150; i++)
        {
            var item = content.GetChild(i);
            Assert.Equal((i + 1).ToString(), item.Find("num").GetComponent<Text>().text);
            Assert.Equal(i < 5 ? UIConstants.Color_Map_Pass : i == 5 ? UIConstants.Color_Map_Current : UIConstants.Color_Map_Lock, item.Find("num").GetComponent<Text>().color);
            Assert.Equal(i < 5, item.Find("pass").gameObject.activeSelf);
            Assert.Equal(i > 5, item.Find("lock").gameObject.activeSelf);
            Assert.Equal(i == 5, item.Find("select").gameObject.activeSelf && item.Find("selectbtn").GetComponent<Button>().interactable);
            // The path line of the current stage and every later one uses the disabled material.
            Assert.Equal(i >= 5, item.Find("line").GetComponent<Image>().material == disabled);
            // A reward badge shows on every fifth stage: indices 4, 9, and so on up to 149.
            Assert.Equal((i + 1) % 5 == 0, item.Find("reward").gameObject.activeSelf);
        }
        // RewardCardId counts from 1, hence the - 1 when indexing DinosaurDatas.
        var reward = World.Data.DinosaurDatas[World.Data.MapDatas[4].RewardCardId - 1];
        Assert.Equal(reward.Quality + "卡", content.GetChild(4).Find("reward/quality").GetComponent<Text>().text);
        Assert.Equal(reward.Name, content.GetChild(4).Find("reward/name").GetComponent<Text>().text);
        World.Click("MapView/root/content/MapItemView/selectbtn");
        var game = SingletonMonoBehaviour<GameManager>.Get();
        Assert.False(World.Active("MapView"));
        Assert.Equal(World.Data.MapDatas[5].Name, World.Text("PrepareView/root/name"));
        // Stage 6 fields cards 2, 3 and 4, common, two of each: (191 + 185 + 180) x 1.05.
        Assert.Equal("战力 583", World.Text("PrepareView/root/power"));
        // Choosing the stage copies its enemy card ids and counts into GameManager.
        Assert.Equal(World.Data.MapDatas[5].CardId, game.EnemyCardId);
        Assert.Equal(World.Data.MapDatas[5].CardCount, game.EnemyCardCount);
        // The reward for index 5 is 50 + 5 x 10 = 100.
        Assert.Equal(50 + 5 * 10, game.EnemyReward);
    }

    [Fact]
    public void AMapWinPaysAdvancesAndSavesTheStageAndTheMapShowsTheNext()
    {
        World.Start(World.GuideDone);
        FightCurrentStage();
        var cards = World.Data.DinosaurDatas;
        // The first stage's enemy is card 7, and the player fields card 0 from the first default
        // slot.
        Assert.Equal("Card/" + cards[7].Name, World.Sprite("GameView/ready/mid/enemycard/card"));
        Assert.Equal("Card/" + cards[0].Name, World.Sprite("GameView/ready/mid/mycard/card"));
        PlayerLoop.Run(1.6f);
        Assert.Equal("第 1 回 合", World.Text("GameView/round/mid/roundnum"));
        PlayerLoop.Run(4);
        Assert.Equal("x1", World.Text("GameView/fight/mid/enemycard/card1/count"));
        // The damage text shows card 0's full attack.
        Assert.Equal("-" + cards[0].Attack, World.Text("GameView/fight/mid/damagetext"));
        Assert.Equal("UI/SkillName/撕", World.Sprite("GameView/fight/mid/skillname/0"));
        // Thirty-one more seconds finish the three rounds, and the player wins 3:0.
        PlayerLoop.Run(31);
        Assert.Equal("3:0", World.Text("GameView/ending/mid/score/result"));
        World.Click("GameView/ending/mid/btns/confirmbtn");
        Assert.False(World.Active("GameView"));
        // Stage index 0 pays 50, so 500 becomes 550, and the menu shows it without a restart.
        Assert.Equal("550", World.Text("MenuView/top/coin"));
        var content = World.Node("MapView/root/content");
        Assert.True(content.GetChild(0).Find("pass").gameObject.activeSelf);
        Assert.True(content.GetChild(1).Find("selectbtn").GetComponent<Button>().interactable);
        // The restart proves that MapIndex and Coin were saved.
        World.Restart();
        Assert.Equal(1, World.Data.MapIndex);
        Assert.Equal(550, World.Data.Coin);
    }

    [Fact]
    public void EveryFifthStageAddsItsBonusCardAndTheAdPaysFiveOrTenTimes()
    {
        World.Start(World.GuideDone, StrongCards, ("MapIndex", 4));
        FightCurrentStage();
        // VictoryCount is set before the skip and is back at 0 once the ending shows.
        World.Data.VictoryCount = 4;
        Skip();
        int reward = World.Data.MapDatas[4].RewardCardId - 1;
        Assert.True(World.Active("GameView/ending/popup"));
        Assert.Equal("Card/" + World.Data.DinosaurDatas[reward].Name, World.Sprite("GameView/ending/popup/list/card"));
        Assert.Equal(0, World.Data.VictoryCount);
        World.Click("GameView/ending/popup/list/confirmbtn");
        Assert.False(World.Active("GameView/ending/popup"));
        // The gain button's title sprite tells whether the ad pays 5 or 10 times, and the expected
        // coin follows whichever one showed.
        int times = World.Sprite("GameView/ending/mid/btns/gainbtn/title") == "UI/UI_Reward_5Times" ? 5 : 10;
        World.Click("GameView/ending/mid/btns/gainbtn");
        Assert.True(World.Active("MapView"));
        World.Restart();
        // Stage index 4 pays 90, so the coin is 500 + 450 or 500 + 900.
        Assert.Equal(500 + 90 * times, World.Data.Coin);
        Assert.Equal(1, World.Data.DinosaurCardCount[reward]);
        Assert.Equal(5, World.Data.MapIndex);
    }

    [Fact]
    public void ADefeatOrAForcedDefeatKeepsTheStageAndCloseLeavesWithNothing()
    {
        // The default cards lose 0:3 against stage index 3.
        World.Start(World.GuideDone, ("MapIndex", 3));
        FightCurrentStage();
        World.Data.VictoryCount = 3;
        Skip();
        Assert.False(World.Active("GameView/fight"));
        Assert.Equal("0:3", World.Text("GameView/ending/mid/score/result"));
        Assert.Equal("千万别气馁！加油！\n抽卡可以增强战力！", World.Text("GameView/ending/mid/base/contentbg/text"));
        Assert.Equal(0, World.Data.VictoryCount);
        string[] claims = { "mid/bouns", "mid/btns/gainbtn", "mid/btns/confirmbtn", "mid/base/cardbouns" };
        // A defeat hides the reward, the gain and confirm buttons and the bonus card. Close is the
        // only choice left; it pays nothing and leaves neither the game nor the map open.
        Assert.All(claims, node => Assert.False(World.Active("GameView/ending/" + node)));
        World.Click("GameView/ending/mid/btns/closebtn");
        Assert.False(World.Active("GameView") || World.Active("MapView"));
        Assert.Equal("500", World.Text("MenuView/top/coin"));
        // The next battle, a win in the same view, shows its reward and both claim buttons again.
        for (int i = 0; i < 3; i++) World.Data.DinosaurCardCount[i] = 10;
        FightCurrentStage();
        Skip();
        // Stage index 3 pays 50 + 3 x 10 = 80.
        Assert.Equal("钻石\nx80", World.Text("GameView/ending/mid/bouns/value"));
        // After a win the reward and both claim buttons show again, but the bonus card does not,
        // since index 3 is not a fifth stage.
        Assert.Equal(new[] { true, true, true, false }, claims.Select(node => World.Active("GameView/ending/" + node)));

        // The second part runs on a new save at stage index 0.
        World.Start(World.GuideDone, StrongCards);
        World.Data.ForceDefeat = true;
        FightCurrentStage();
        // 7.5 s reaches the damage display of the first fight.
        PlayerLoop.Run(7.5f);
        // Ten copies light the player's card's fury mode, not the enemy's.
        Assert.True(World.Node("GameView/fight/mid/mycard/card1/furymode").GetComponent<Image>().enabled);
        Assert.False(World.Node("GameView/fight/mid/enemycard/card1/furymode").GetComponent<Image>().enabled);
        // The damage is the player's own card's defence, shown a fifth for the enemy's skill (type 6).
        Assert.Equal(6, World.Data.DinosaurDatas[7].SkillType);
        // Integer division truncates the shown Defence / 5.
        Assert.Equal("-" + World.Data.DinosaurDatas[0].Defence / 5, World.Text("GameView/fight/mid/damagetext"));
        PlayerLoop.Run(35);
        Assert.Equal("0:3", World.Text("GameView/ending/mid/score/result"));
        // The flag is cleared after one battle, and the forced loss keeps the stage at 0.
        Assert.False(World.Data.ForceDefeat);
        Assert.Equal(0, World.Data.MapIndex);
    }

    [Fact]
    public void ABattleModeWinMarksTheEnemyBeatenAndCountsRewardProgress()
    {
        World.Start(World.GuideDone, StrongCards);
        var game = SingletonMonoBehaviour<GameManager>.Get();
        // Sets up a battle-mode fight by hand (enemy 2, three single cards, a reward of 70) and
        // opens GameView directly instead of through the map.
        game.GameMode = GameMode.GameMode_Battle;
        game.EnemyIndex = 2;
        game.EnemyCardId = new[] { 3, 4, 5 };
        game.EnemyCardCount = new[] { 1, 1, 1 };
        game.EnemyReward = 70;
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Game);
        Skip();
        World.Click("GameView/ending/mid/btns/confirmbtn");
        Assert.True(World.Active("BattleView"));
        World.Restart();
        // After the win, only the fought enemy's entry, index 2, is false.
        Assert.Equal(new[] { true, true, false, true, true, true }, World.Data.BattleEnemyState);
        // One win counts one step of progress; MapIndex is unchanged and the coin is 500 + 70.
        Assert.Equal(1, World.Data.BattleRewardProgress);
        Assert.Equal(0, World.Data.MapIndex);
        Assert.Equal(570, World.Data.Coin);
    }
}
