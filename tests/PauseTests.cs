/*
 * Tests the battle pause form, opened above the battle UI and the shop with level row 2 as its
 * user data, so the level id 2 appears in the logged events. The constructor opens the three boxes
 * in order, and each test reads the base class's shared log. The button test drives each handler
 * by reflection and then finishes the out animation by hand.
 */
using DG.Tweening;

public class PauseTests : ScreenTest
{
    private readonly BattlePauseUIForm pause;

    public PauseTests()
    {
        Open<UGuiFormLogic>(new BattleUIContext());
        Open<BattleShopUIForm>(new BattleShopUIContext());
        // The shop is opened before the pause form so the first test can check that opening the
        // pause form closes it.
        pause = Open<BattlePauseUIForm>(new BattlePauseUIContext(), Row(2));
    }

    [Fact]
    public void BattleUIContext_opens_the_battle_UI_in_the_form_layer()
    {
        Transform battle = BattleWindowManager.Instance.OpenBoxes[0].Form.transform;
        Assert.Equal(("BattleUI", "Battle_Form"), (battle.gameObject.name, battle.parent.gameObject.name));
    }

    [Fact]
    public void Opening_pauses_plays_in_and_closes_the_message_box_below_but_not_the_battle_UI()
    {
        Assert.Equal(new[] { "UIPause" }, Log());
        // Exactly one DOTweenAnimation is playing, and its id is "in".
        Assert.True(pause.GetComponentsInChildren<DOTweenAnimation>().Single(a => a.isPlaying).id == "in");
        Assert.Equal(new[] { "BattleUI", "BattlePauseUI" }, BattleWindowManager.Instance.OpenBoxes.Select(box => box.Context.UIName));
    }

    [Theory]
    [InlineData("OnResumeButtonClick", "", "UIResume")]
    [InlineData("OnRestartButtonClick", "UIQuit", "UIResume|GameRefreshBattle 2")]
    [InlineData("OnChooseLevelButtonClick", "UIQuit", "UIResume|analytics level_end level=2 to=pause-close|GameChangeToLoad 2")]
    public void Each_button_then_the_out_animation_tells_the_game_and_closes(string button, string atClick, string atEnd)
    {
        // Reading the log empties it, so the "UIPause" line written on opening does not count
        // below.
        Log();
        // Each case names a public handler with no parameters, invoked by its name.
        pause.GetType().GetMethod(button).Invoke(pause, null);
        // RemoveEmptyEntries turns the empty string of the resume case into an empty array rather
        // than one empty line.
        Assert.Equal(atClick.Split('|', StringSplitOptions.RemoveEmptyEntries), Log());
        // Calling the completion callback directly stands in for waiting out the animation.
        pause.OnOutAnimComplete();
        Assert.Equal(atEnd.Split('|'), Log());
        Assert.False(IsOpen(pause));
    }
}
