/*
 * Walks the new-player guide through the real UI. Each tutorial panel is a GuideView child named
 * step0 to step23 and is advanced by clicking its btn. PlayerLoop.Run advances simulated seconds,
 * so paired short waits pin down when each delayed panel appears. The saved GuideIndex decides
 * where a restart resumes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GuideTests
{
    /// <summary>
    /// Counts the active panels among the 24 steps, where 0 means the guide is between panels.
    /// </summary>
    private static int PanelsShown() => Enumerable.Range(0, 24).Count(step => World.Active("GuideView/step" + step));

    /// <summary>Clicks the steps' buttons a second apart, as a person does.</summary>
    private static void ClickSteps(int first, int last)
    {
        // Each click is followed by one simulated second, which gives any delayed panel or view
        // change time to happen before the next click.
        for (int step = first; step <= last; step++)
        {
            World.Click("GuideView/step" + step + "/btn");
            PlayerLoop.Run(1);
        }
    }

    [Fact]
    public void ANewSaveWalksTheGuideToItsEnd()
    {
        World.Start();
        Assert.True(World.Active("GuideView/step0"));
        // The menu's pack button is clicked before step0's own button, and only after both is the
        // popup open.
        World.Click("MenuView/btns/CardPackage");
        World.Click("GuideView/step0/btn");
        Assert.True(World.Active("CardPackageView/popup"));
        World.Click("GuideView/step1/btn");
        Assert.True(World.Active("OpenPackageView") && World.Active("GuideView/step2"));
        // The pack view notifies a second after showing its cards; panel 4 shows 2.5 s later.
        PlayerLoop.Run(3.4f);
        Assert.Equal(0, PanelsShown());
        PlayerLoop.Run(0.2f);
        Assert.True(World.Active("GuideView/step3"));
        // GuideIndex is already saved as 3 when panel 3 shows, so a restart at this point would
        // resume on it.
        Assert.Equal(3, ES3.Load("GuideIndex", 0));
        World.Click("GuideView/step3/btn");
        PlayerLoop.Run(1);
        Assert.Equal(0, PanelsShown());
        World.Click("OpenPackageView/root/closebtn");
        // Panel 4 appears between 0.4 s and 0.6 s after the close click.
        PlayerLoop.Run(0.4f);
        Assert.False(World.Active("GuideView/step4"));
        PlayerLoop.Run(0.2f);
        ClickSteps(4, 5);
        Assert.False(World.Active("CardPackageView"));
        ClickSteps(6, 6);
        Assert.True(World.Active("CardInventoryView"));
        ClickSteps(7, 14);
        Assert.True(World.Active("MapView"));
        ClickSteps(15, 15);
        Assert.True(World.Active("PrepareView") && !World.Active("MapView"));
        ClickSteps(16, 17);
        Assert.False(World.Active("GuideView/mask"));
        World.Click("PrepareView/root/fightbtn");
        // Plays the fight frame by frame at 30 fps, for at most 60 simulated seconds, until the
        // ending shows.
        for (int frame = 0; frame < 60 * 30 && !World.Active("GameView/ending"); frame++)
            PlayerLoop.Frame(1 / 30f);
        Assert.True(World.Active("GameView/ending"));
        // The ending's own notification does not claim the reward; panel 19 shows 1.767 s later.
        PlayerLoop.Run(1.7f);
        Assert.True(World.Active("GameView") && World.Active("GuideView/mask"));
        Assert.Equal(0, PanelsShown());
        PlayerLoop.Run(0.1f);
        ClickSteps(18, 18);
        Assert.False(World.Active("GameView"));
        Assert.True(World.Active("MenuView") && World.Active("MapView"));
        // Winning the first stage advanced MapIndex from 0 to 1.
        Assert.Equal(1, World.Data.MapIndex);
        ClickSteps(19, 19);
        Assert.False(World.Active("MapView"));
        ClickSteps(20, 20);
        Assert.True(World.Active("BattleView"));
        ClickSteps(21, 23);
        Assert.False(World.Active("GuideView"));
        // After the last panel the saved index is 24, and a new start creates no GuideView at all.
        World.Restart();
        Assert.Equal(24, World.Data.GuideIndex);
        Assert.Null(World.Node("GuideView"));
    }

    [Fact]
    public void ARestartResumesAtTheSavedStepWithOneGuideAndOnePanel()
    {
        World.Start(("GuideIndex", 7));
        Assert.True(World.Active("GuideView/step7"));
        World.Click("GuideView/step7/btn");
        // The click saved index 8, so the restart shows step8 with no other panel.
        World.Restart();
        Assert.True(World.Active("GuideView/step8"));
        Assert.Equal(1, PanelsShown());
        // Opening the menu again must leave exactly one GuideView under the Canvas.
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Menu);
        var canvas = GameObject.Find("Canvas").transform;
        Assert.Single(Enumerable.Range(0, canvas.childCount), i => canvas.GetChild(i).name == "GuideView");
    }

    [Fact]
    public void OpeningTheMapAtStep20ClosesTheGuideUntilTheMenuOpensAgain()
    {
        // At step 20 the mask is off, so the menu's Map button can be clicked; opening the map
        // hides the guide until the menu is created again.
        World.Start(("GuideIndex", 20));
        Assert.False(World.Active("GuideView/mask"));
        World.Click("MenuView/btns/Map");
        Assert.False(World.Active("GuideView"));
        Singleton<UIManager>.Get().CreateView(UI_Type_Enum.E_Menu);
        Assert.True(World.Active("GuideView/step20"));
    }
}
