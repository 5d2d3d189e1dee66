/*
 * Checks the store's four-slot lineup through its UI: the prices, buying into the save, at most
 * ten ad rerolls a day, and the tip when diamonds run short. CardId maps a slot's sprite name back
 * to a DinosaurDatas index, and Price parses the slot's price text. Lineup joins id, price and
 * sold-out state for every slot into one string, so two lineups compare directly.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// Returns -1 if no card's sprite name matches the slot's sprite.
    /// </summary>
    private static int CardId(int slot) => Array.FindIndex(World.Data.DinosaurDatas, card => card.Card.name == World.Sprite("StoreView/root/items/" + slot + "/card"));

    private static int Price(int slot) => int.Parse(World.Text("StoreView/root/items/" + slot + "/price"));

    private static string Lineup() => string.Join(" ", Enumerable.Range(0, 4).Select(slot => CardId(slot) + ":" + Price(slot) + ":" + World.Active("StoreView/root/items/" + slot + "/soldout")));

    /// <summary>One card of ids 74-79 at 1.5 x the top recycle price; every card at 1.5 x its quality's.</summary>
    private static void AssertLineupPrices()
    {
        var data = World.Data;
        // At least one slot holds a card from 74 to 79, priced at recycle price index 7 times 1.5,
        // truncated.
        Assert.Contains(Enumerable.Range(0, 4), slot => CardId(slot) >= 74 && CardId(slot) <= 79 && Price(slot) == (int)(data.DinosaurRecyclePrice[7] * 1.5f));
        for (int slot = 0; slot < 4; slot++)
            Assert.Equal((int)(data.DinosaurRecyclePrice[data.DinosaurDatas[CardId(slot)].QualityNumber - 1] * 1.5f), Price(slot));
    }

    [Fact]
    public void BuyingMarksTheSlotSoldOutAndTheLineupComesBackAfterARestart()
    {
        // 5000 coin covers the price of any slot.
        World.Start(World.GuideDone, ("Coin", 5000));
        World.Click("MenuView/btns/Store");
        AssertLineupPrices();
        int id = CardId(2), price = Price(2);
        World.Click("StoreView/root/items/2");
        Assert.Equal("您确定花费" + price + "钻石购买" + World.Data.DinosaurDatas[id].Name + "吗?", World.Text("StoreView/popup/text"));
        World.Click("StoreView/popup/confirmbtn");
        Assert.Equal((5000 - price).ToString(), World.Text("MenuView/top/coin"));
        Assert.True(World.Active("StoreView/root/items/2/soldout"));
        Assert.False(World.Node("StoreView/root/items/2").GetComponent<Button>().interactable);
        var lineup = Lineup();
        World.Restart();
        Assert.Equal(5000 - price, World.Data.Coin);
        // Ids 0 to 2 start with one copy in a new save, so buying one gives 2; any other id gives
        // 1.
        Assert.Equal(id < 3 ? 2 : 1, World.Data.DinosaurCardCount[id]);
        World.Click("MenuView/btns/Store");
        // The same lineup after a restart shows that the store ids and sold-out flags were loaded
        // from the save, not drawn again.
        Assert.Equal(lineup, Lineup());
        // Player.Click returns false on the sold-out slot, whose button is no longer interactable.
        Assert.False(Player.Click("StoreView/root/items/2"));
    }

    [Fact]
    public void RerollsByAdTenTimesADayThenRefuses()
    {
        World.Start(World.GuideDone);
        World.Click("MenuView/btns/Store");
        Assert.Equal("10/10", World.Text("StoreView/root/times"));
        var lineups = new[] { Lineup() }.ToList();
        // Ten rerolls count the label down from 9/10 to 0/10, and every new lineup still follows
        // the price rules.
        for (int left = 9; left >= 0; left--)
        {
            World.Click("StoreView/root/resetbtn");
            Assert.Equal(left + "/10", World.Text("StoreView/root/times"));
            AssertLineupPrices();
            lineups.Add(Lineup());
        }
        // More than five distinct lineups among eleven shows that rerolls really draw anew.
        Assert.True(lineups.Distinct().Count() > 5);
        // An eleventh click changes neither the count nor the lineup.
        World.Click("StoreView/root/resetbtn");
        Assert.Equal("0/10", World.Text("StoreView/root/times"));
        Assert.Equal(lineups.Last(), Lineup());
        // Moving the refresh time one unit earlier makes reopening the store reset the count to
        // 10/10.
        World.Data.StoreRefreshTime--;
        World.Click("StoreView/root/closebtn");
        World.Click("MenuView/btns/Store");
        Assert.Equal("10/10", World.Text("StoreView/root/times"));
    }

    [Fact]
    public void TooFewDiamondsShowTheTipAndTheTimerCountsToMidnight()
    {
        World.Start(World.GuideDone, ("Coin", 0));
        World.Click("MenuView/btns/Store");
        World.Click("StoreView/root/items/0");
        Assert.Equal("钻石不足", World.Text("Fx_Tips/text"));
        Assert.False(World.Active("StoreView/popup"));
        var left = TimeSpan.Parse(World.Text("StoreView/root/timer"));
        // The timer shows the time left until the next midnight, within two seconds of the clock.
        Assert.InRange((DateTime.Today.AddDays(1) - DateTime.Now - left).TotalSeconds, -2, 2);
        PlayerLoop.Run(3);
        // Three simulated seconds take exactly three seconds off the timer.
        Assert.Equal(left - TimeSpan.FromSeconds(3), TimeSpan.Parse(World.Text("StoreView/root/timer")));
    }
}
