/*
 * Runs the first scene on a clean save. The loading view creates every view under the Canvas once,
 * plus 150 map items and 80 card items. It then removes itself and opens the menu showing 500
 * coin.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void LoadingPreCreatesEveryViewThenOpensTheMenu()
    {
        World.Reset();
        Player.LoadFirstScene();
        // One second in, the loading notice is up; nine more seconds let loading finish.
        PlayerLoop.Run(1);
        Assert.True(World.Active("LoadingView/notice"));
        PlayerLoop.Run(9);
        var canvas = GameObject.Find("Canvas").transform;
        var names = Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).name).ToList();
        Assert.DoesNotContain("LoadingView", names);
        Assert.True(World.Active("MenuView"));
        Assert.Equal("500", World.Text("MenuView/top/coin"));
        Assert.Equal(150, names.Count(name => name == "MapItemView"));
        Assert.Equal(80, names.Count(name => name == "CardItemView"));
        foreach (var view in new[] { "BattleView", "CardInventoryView", "CardPackageView", "DailyRewardView", "GameView", "LotteryView", "MapView", "OpenPackageView", "PrepareView", "SignInView", "StoreView", "TimeLimitedGiftView", "TimeLimitedPackageView" })
            Assert.Single(names, view);
    }
}
