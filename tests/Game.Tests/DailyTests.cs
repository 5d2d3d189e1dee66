/*
 * Tests the menu's daily features: the video reward, the timed gift, the seven-day sign-in with
 * its normal and ad claims, and the ten-a-day lottery. Each test starts with the guide done and
 * 500 coins, and clicks view paths. Where animations or timers matter, it advances game time with
 * PlayerLoop.Run. World.Restart or edits to saved times reach a new launch or a new day.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DailyTests
{
    [Fact]
    public void DailyRewardPaysFiveVideosAndTheFifthBonusThenRefusesUntilANewDay()
    {
        World.Start(World.GuideDone);
        for (int watched = 1; watched <= 6; watched++)
        {
            World.Click("MenuView/btns/DailyReward");
            for (int marker = 0; marker < 5; marker++)
                Assert.Equal(marker < watched - 1, World.Active("DailyRewardView/root/progress/" + marker));
            World.Click("DailyRewardView/root/gainbtn");
            // Each watch pays 300 up to five, and the fifth adds 3000: watched=5 gives
            // 500+1500+3000=5000, and watched=6 is capped by Min and still gives 5000, so the
            // sixth pays nothing.
            Assert.Equal(500 + 300 * Math.Min(watched, 5) + (watched >= 5 ? 3000 : 0), World.Data.Coin);
        }
        Assert.True(World.Active("DailyRewardView"));
        World.Restart();
        Assert.Equal("5000", World.Text("MenuView/top/coin"));
        // Moving the saved reward time back one makes the next open a new day, so progress clears
        // and a watch pays 300 again.
        World.Data.DailyRewardTime--;
        World.Click("MenuView/btns/DailyReward");
        Assert.False(World.Active("DailyRewardView/root/progress/0"));
        World.Click("DailyRewardView/root/gainbtn");
        Assert.Equal(5300, World.Data.Coin);
    }

    [Fact]
    public void TheGiftPaysAThousandSavesItsTimeAndCloses()
    {
        World.Start(World.GuideDone);
        var before = DateTime.Now;
        World.Click("MenuView/btns/TimeLimitedGift");
        World.Click("TimeLimitedGiftView/root/gainbtn");
        Assert.False(World.Active("TimeLimitedGiftView"));
        Assert.Equal("1500", World.Text("MenuView/top/coin"));
        World.Restart();
        Assert.Equal(1500, World.Data.Coin);
        // The saved gift time must fall between the click and this check.
        Assert.InRange(World.Data.TimeLimitedGiftTime, before, DateTime.Now);
    }

    [Fact]
    public void SignInPaysTodaysPackTwiceWithTheAdClaimAndGreysOutUsedClaims()
    {
        World.Start(World.GuideDone);
        World.Click("MenuView/btns/SignIn");
        // After 0.3 s of frames, today's item (item 0 on a fresh save) is scaled up while the
        // others stay at 1.
        PlayerLoop.Run(0.3f);
        Assert.True(World.Node("SignInView/root/items/0").localScale.x > 1);
        Assert.Equal(1, World.Node("SignInView/root/items/1").localScale.x);
        World.Click("SignInView/root/items/1");
        Assert.Equal("今天不能领取这一天的奖励", World.Text("Fx_Tips/text"));
        Assert.False(World.Active("SignInView/popup"));
        World.Click("SignInView/root/confirmbtn");
        Assert.Equal("UI/SignIn/高级卡包", World.Sprite("SignInView/popup/reward/normal/base"));
        Assert.False(World.Active("SignInView/popup/reward/double"));
        World.Click("SignInView/popup/confirmbtn");
        Assert.Equal("高级卡包", World.Text("OpenPackageView/root/title"));
        Assert.Equal("UI/UI_SignIn_Text_Gained", World.Sprite("SignInView/root/confirmbtn/title"));
        World.Click("OpenPackageView/root/closebtn");
        Assert.False(World.Active("OpenPackageView"));
        World.Click("SignInView/root/confirmbtn");
        Assert.False(World.Active("SignInView/popup"));
        World.Click("SignInView/root/gainbtn");
        Assert.True(World.Active("SignInView/popup/reward/double"));
        World.Click("SignInView/popup/confirmbtn");
        World.Click("OpenPackageView/root/closebtn");
        // The ad claim opens two packs, so the first close reveals the second.
        Assert.True(World.Active("OpenPackageView"));
        World.Click("OpenPackageView/root/closebtn");
        Assert.False(World.Active("OpenPackageView"));
        // Three starting cards plus three packs of five: one from the normal claim, two from the
        // ad claim.
        Assert.Equal(3 + 15, World.Data.DinosaurCardCount.Sum());
        Assert.Equal(Singleton<UIManager>.Get().UIData.Mat_UI_DisableState, World.Node("SignInView/root/gainbtn/bg").GetComponent<Image>().material);
        Assert.True(World.Active("SignInView/root/items/0/mask"));
        // With both claims used, the ad button takes the disabled material, and the item is masked
        // and back at scale 1.
        Assert.Equal(1, World.Node("SignInView/root/items/0").localScale.x);
        World.Click("SignInView/root/confirmbtn");
        Assert.False(World.Active("SignInView/popup"));
        var left = TimeSpan.Parse(World.Text("SignInView/root/timer"));
        PlayerLoop.Run(2);
        // 60 frames of 1/30 s take exactly 2 s off the countdown text.
        Assert.Equal(left - TimeSpan.FromSeconds(2), TimeSpan.Parse(World.Text("SignInView/root/timer")));
        World.Restart();
        Assert.Equal(1, World.Data.SignInRewardTimes);
    }

    [Fact]
    public void SignInDiamondsDoubleByAdAndTheDayAdvancesOnceADayThenWraps()
    {
        // Five earlier sign-ins make item 5 today's; its normal claim pays 1000 and its ad claim
        // 2000.
        World.Start(World.GuideDone, ("SignInRewardTimes", 5));
        World.Click("MenuView/btns/SignIn");
        World.Click("SignInView/root/items/5");
        World.Click("SignInView/popup/confirmbtn");
        World.Click("SignInView/root/items/5");
        World.Click("SignInView/popup/confirmbtn");
        Assert.Equal(500 + 1000 + 2000, World.Data.Coin);
        Assert.Equal(6, World.Data.SignInRewardTimes);
        World.Data.SignInRewardTime--;
        World.Click("SignInView/root/closebtn");
        World.Click("MenuView/btns/SignIn");
        World.Click("SignInView/root/confirmbtn");
        World.Click("SignInView/popup/confirmbtn");
        Assert.Equal("传说卡包", World.Text("OpenPackageView/root/title"));
        World.Click("OpenPackageView/root/closebtn");
        Assert.Equal(7, World.Data.SignInRewardTimes);
        // Writing 0 straight to the save and restarting after all seven days masks none and opens
        // item 0 again.
        ES3.Save("SignInRewardTime", 0);
        World.Restart();
        World.Click("MenuView/btns/SignIn");
        Assert.False(World.Active("SignInView/root/items/0/mask") || World.Active("SignInView/root/items/6/mask"));
        World.Click("SignInView/root/items/0");
        Assert.True(World.Active("SignInView/popup"));
    }

    [Fact]
    public void SignInPaysTheAdClaimOnceAndAfterARestartTheNormalClaimStillPaysToday()
    {
        World.Start(World.GuideDone, ("SignInRewardTimes", 6));
        World.Click("MenuView/btns/SignIn");
        World.Click("SignInView/root/gainbtn");
        World.Click("SignInView/popup/confirmbtn");
        World.Click("OpenPackageView/root/closebtn");
        World.Click("OpenPackageView/root/closebtn");
        World.Click("SignInView/root/gainbtn");
        // A second ad claim on the same day is refused.
        Assert.False(World.Active("SignInView/popup"));
        World.Restart();
        World.Click("MenuView/btns/SignIn");
        // The ad claim alone leaves the day unmasked; after restart the normal claim still pays
        // its pack.
        Assert.False(World.Active("SignInView/root/items/6/mask"));
        World.Click("SignInView/root/confirmbtn");
        Assert.Equal("UI/SignIn/传说卡包", World.Sprite("SignInView/popup/reward/normal/base"));
        World.Click("SignInView/popup/confirmbtn");
        World.Click("OpenPackageView/root/closebtn");
        Assert.Equal(3 + 15, World.Data.DinosaurCardCount.Sum());
        Assert.Equal(7, World.Data.SignInRewardTimes);
        Assert.True(World.Active("SignInView/root/items/6/mask"));
    }

    [Fact]
    public void LotteryDrawsTenADayFirstFreeAndPaysTheSlotItStopsOn()
    {
        World.Start(World.GuideDone);
        World.Click("MenuView/btns/Lottery");
        Assert.Equal("10/10", World.Text("LotteryView/root/times"));
        // The draw icon is hidden for the first, free draw and shown after it.
        Assert.False(World.Active("LotteryView/root/drawbtn/icon"));
        var slots = new bool[8];
        for (int left = 9; left >= 0; left--)
        {
            int coin = World.Data.Coin, cards = World.Data.DinosaurCardCount.Sum();
            World.Click("LotteryView/root/drawbtn");
            Assert.Equal(left + "/10", World.Text("LotteryView/root/times"));
            World.Click("LotteryView/root/closebtn");
            // Closing or cancelling during the spin leaves the view open.
            World.Click("LotteryView/root/cancel");
            Assert.True(World.Active("LotteryView"));
            PlayerLoop.Run(4.1f);
            Assert.True(World.Active("LotteryView/root/drawbtn/icon"));
            // The pointer rests at a multiple of -45 degrees, so -270 gives slot 6. Even slots pay
            // a pack and odd ones pay coins, both picked by slot/2: slot 1 pays 1500, slot 7 pays
            // 400.
            int slot = (int)Math.Round(-World.Node("LotteryView/root/select").localEulerAngles.z / 45);
            slots[slot] = true;
            // The ninth draw always stops on slot 6, the 传说卡包 pack.
            if (left == 1)
                Assert.Equal(6, slot);
            if (slot % 2 == 0)
            {
                Assert.Equal(new[] { "稀有卡包", "高级卡包", "普通卡包", "传说卡包" }[slot / 2], World.Text("OpenPackageView/root/title"));
                Assert.Equal(cards + 5, World.Data.DinosaurCardCount.Sum());
                World.Click("OpenPackageView/root/closebtn");
            }
            else
                Assert.Equal(coin + new[] { 1500, 300, 700, 400 }[slot / 2], World.Data.Coin);
        }
        Assert.True(slots.Count(hit => hit) >= 4);
        int coins = World.Data.Coin;
        World.Click("LotteryView/root/drawbtn");
        PlayerLoop.Run(4.1f);
        Assert.Equal("0/10", World.Text("LotteryView/root/times"));
        // With 0/10 left, another draw pays nothing and opens no pack.
        Assert.Equal(coins, World.Data.Coin);
        Assert.False(World.Active("OpenPackageView"));
    }
}
