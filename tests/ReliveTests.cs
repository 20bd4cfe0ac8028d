/*
 * Tests the revive offer shown when a battle is lost. OpenOffer sets the gold, a 0.65 remaining
 * share and the video revive count, opens the form with level row 1, and runs one frame. The offer
 * counts down from 10. Running out or closing leads to the fail screen, while a coin or video
 * revive closes every box. Too little gold or a failed video opens a tip box on top and leaves the
 * countdown running.
 */
using UnityEngine.UI;

public class ReliveTests : ScreenTest
{
    private BattleReliveUIForm relive;

    private void OpenOffer(int gold, bool videoRevivesLeft = false)
    {
        Common.UpdateGold(gold);
        Statistics.instance.RemainShare = 0.65f;
        // A video revive count of 0 means a video revive is still left, and 1 means none is left,
        // as the button test shows.
        Statistics.instance.VideoReliveCount = videoRevivesLeft ? 0 : 1;
        relive = Open<BattleReliveUIForm>(new BattleReliveUIContext(), Row(1));
        // 0.1 s rounds to exactly one 0.1 s engine step.
        Wait(0.1f);
    }

    private void AssertRevived(params string[] before)
    {
        // The expected lines are the given earlier lines, then the video analytics line for level
        // 1, then the UIRelive event.
        Assert.Equal(before.Append("analytics video level=1 from=relive").Append("UIRelive"), Log());
        Assert.Empty(BattleWindowManager.Instance.OpenBoxes);
        // 12 s is past the 10 s countdown, so this checks that no fail screen opens later once the
        // player has revived.
        Wait(12);
        Assert.Empty(BattleWindowManager.Instance.OpenBoxes);
    }

    private void AssertTipAndCountdownGoesOn(string key)
    {
        // The tip is the last open box, and its user data is the text key it shows.
        Assert.Equal(key, BattleWindowManager.Instance.OpenBoxes.Last().UserData);
        Wait(1.2f);
        // The tip opened 0.1 s after opening, and 1.2 s (12 steps) later the label reads 9, so the
        // tip did not stop the countdown.
        Assert.Equal("9", Text(relive, "mTimeText"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Opening_shows_price_shape_one_button_and_counts_down(bool videoRevivesLeft)
    {
        OpenOffer(0, videoRevivesLeft);
        // The offer opens a resource bar, and the record's equality compares all four fields.
        Assert.Equal(new ResourceBarData(null, ResourceBarBackEnum.None, true, false), ResourceBarManager.Instance.Current);
        Assert.Equal(("100", "Slash 15% more to win!", "10"), (Text(relive, "mGoldText"), Text(relive, "mDesText"), Text(relive, "mTimeText")));
        // Exactly one of the coin and video buttons is active, depending on whether a video revive
        // is left.
        Assert.Equal((!videoRevivesLeft, videoRevivesLeft), (Child(relive, "mCoinButton").activeSelf, Child(relive, "mVideoButton").activeSelf));
        // 3 s more (30 steps) after the 0.1 s in OpenOffer.
        Wait(3);
        Assert.Equal("8", Text(relive, "mTimeText"));
        // The last argument is the number of decimal places compared, so 0.7 must match to two
        // places.
        Assert.Equal(0.7f, Child(relive, "mTimeCdImage").GetComponent<Image>().fillAmount, 2);
    }

    [Theory]
    [InlineData(false, 11.5f)]
    [InlineData(true, 0.4f)]
    public void Running_out_or_closing_opens_the_fail_screen_with_the_level(bool close, float seconds)
    {
        OpenOffer(0);
        // Closing leads to the fail screen within 0.4 s, and without closing 11.5 s runs past the
        // countdown.
        if (close)
        {
            relive.OnCloseButtonClick();
        }

        Wait(seconds);
        Assert.Null(ResourceBarManager.Instance.Current);
        // Only the fail screen is left open, with level row 1 passed on as its user data.
        Assert.Equal(new (string, object)[] { ("BattleFailUI", Row(1)) }, BattleWindowManager.Instance.OpenBoxes.Select(box => (box.Context.UIName, box.UserData)));
    }

    [Fact]
    public void Coins_revive_when_there_are_enough()
    {
        // 150 gold against the price of 100 leaves 50.
        OpenOffer(150);
        // Empties the log so only the lines from buying are checked.
        Log();
        relive.OnBuyButtonClick();
        Assert.Equal((50, 1), (Common.Gold, Statistics.instance.ReliveCount));
        AssertRevived();
    }

    [Fact]
    public void Too_few_coins_show_a_tip_and_change_nothing()
    {
        // 99 is one coin below the price of 100.
        OpenOffer(99);
        relive.OnBuyButtonClick();
        Assert.Equal((99, 0), (Common.Gold, Statistics.instance.ReliveCount));
        AssertTipAndCountdownGoesOn("Tips_NotGoldNoshop");
    }

    [Fact]
    public void A_watched_video_revives()
    {
        OpenOffer(0, videoRevivesLeft: true);
        // The SDK component's flag makes the reward video count as ready.
        GameEntry.Sdk.RewardVideoReady = true;
        Log();
        relive.OnVideoButtonClick();
        // The video revive count goes from 0 to 1, which uses up the video revive.
        Assert.Equal((1, 1), (Statistics.instance.ReliveCount, Statistics.instance.VideoReliveCount));
        AssertRevived("ad reward video watched");
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void A_video_left_early_or_not_ready_shows_a_tip(bool ready)
    {
        OpenOffer(0, videoRevivesLeft: true);
        GameEntry.Sdk.RewardVideoReady = ready;
        // With ready set to false the video never plays, and with it set to true the viewer quits
        // early, and both cases end in the same tip.
        GameEntry.Sdk.ViewerLeavesEarly = true;
        relive.OnVideoButtonClick();
        Assert.Equal(0, Statistics.instance.ReliveCount);
        AssertTipAndCountdownGoesOn("Tips_VideoUnready");
    }
}
