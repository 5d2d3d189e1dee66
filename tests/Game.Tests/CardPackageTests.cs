/*
 * Tests the card pack shop by clicking scene paths: buying pack 0 for 300 of the 500 starting
 * diamonds shows its five cards and survives a reload, while a pack dearer than the balance shows
 * only a tip.
 */
using System;
using System.Linq;
using Xunit;

public class CardPackageTests
{
    [Fact]
    public void BuyingAPackSpendsDiamondsAndShowsAndSavesItsCards()
    {
        World.Start(World.GuideDone);
        World.Click("MenuView/btns/CardPackage");
        World.Click("CardPackageView/root/items/0");
        Assert.Equal("您确定花费300钻石购买普通卡包吗?", World.Text("CardPackageView/popup/text"));
        Assert.Equal("UI/Package/0", World.Sprite("CardPackageView/popup/icon"));
        World.Click("CardPackageView/popup/confirmbtn");
        Assert.False(World.Active("CardPackageView/popup"));
        // The 500 starting diamonds minus the 300 price leave 200 on the menu counter.
        Assert.Equal("200", World.Text("MenuView/top/coin"));
        Assert.Equal("购买成功", World.Text("Fx_Tips/text"));
        Assert.Equal("普通卡包", World.Text("OpenPackageView/root/title"));
        var counts = World.Data.DinosaurCardCount.ToArray();
        var before = counts.ToArray();
        for (int i = 0; i < 5; i++)
        {
            var name = World.Text("OpenPackageView/root/cards/" + i + "/name");
            Assert.Equal("Card/" + name, World.Sprite("OpenPackageView/root/cards/" + i));
            // Each shown card's sprite path is built from its name text, and one of that card is
            // taken off the copied counts.
            before[Array.FindIndex(World.Data.DinosaurDatas, card => card.Name == name)]--;
        }
        // With the five shown cards removed, one each of the first three of 80 entries remains, so
        // the pack added exactly the cards it showed.
        Assert.Equal(new[] { 1, 1, 1 }.Concat(new int[77]), before);
        World.Click("OpenPackageView/root/closebtn");
        World.Click("CardPackageView/root/closebtn");
        Assert.False(World.Active("OpenPackageView") || World.Active("CardPackageView"));
        // The reload keeps the save, so matching coin and counts show the purchase was stored.
        World.Reset(keepSave: true);
        Assert.Equal(200, World.Data.Coin);
        Assert.Equal(counts, World.Data.DinosaurCardCount);
    }

    [Fact]
    public void APackTooDearShowsTheTipInsteadOfThePopup()
    {
        World.Start(World.GuideDone);
        World.Click("MenuView/btns/CardPackage");
        World.Click("CardPackageView/root/items/1");
        Assert.Equal("钻石不足", World.Text("Fx_Tips/text"));
        Assert.False(World.Active("CardPackageView/popup"));
        World.Click("CardPackageView/root/items/0");
        // Closing the popup without confirming leaves the 500 untouched.
        World.Click("CardPackageView/popup/closebtn");
        Assert.False(World.Active("CardPackageView/popup"));
        Assert.Equal(500, World.Data.Coin);
    }
}
