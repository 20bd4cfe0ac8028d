/*
 * Tests the win screen. Win gives the old and current level data the same old score and stars and
 * sets the new result and fixed battle statistics. It then opens the form with the level's row.
 * Opening logs analytics, saves the best score and stars, pays gold for new stars, plays sounds
 * and fills the labels. Other tests cover the score count-up, the star particles, the detail
 * toggle, phase unlocking and the exit buttons.
 */
using GameSlash.Logic;

public class SuccessTests : ScreenTest
{
    private BattleSuccessUIForm success;

    private void Win(int level, int score, int stars, int oldScore = 500, int oldStars = 1)
    {
        Statistics statistics = Statistics.instance;
        (statistics.OldLevelData, statistics.LevelData) = (new LevelData(level, oldScore, oldStars), new LevelData(level, oldScore, oldStars));
        statistics.NewLevelData = new LevelData(level, score, stars);
        (statistics.RemainShare, statistics.SlashAreaScore, statistics.SlashBattleTime, statistics.TimeScore) = (0.65f, 100, 41.3f, 200);
        (statistics.SlashCount, statistics.SlashNumScore, statistics.SlashMaxPercent) = (12, 300, 0.27f);
        success = Open<BattleSuccessUIForm>(new BattleSuccessUIContext(), Row(level));
    }

    [Fact]
    public void Opening_logs_saves_pays_new_stars_and_shows_the_battle()
    {
        Win(1, 1234567, 3);
        // relive=0 because the fresh Statistics records no revive.
        Assert.Equal(new[] { "analytics level_complete level=1 score=1234567 stars=3 relive=0" }, Log());
        // The level is saved as the highest reached, its 3 stars are stored, and maxScore rises to
        // the new score.
        Assert.Equal((1, 3, 1234567), (PlayerPrefs.GetInt("MaxLevelId"), Level.GetLevelDataStar(1), Statistics.instance.LevelData.maxScore));
        // The coin sound is listed before the success sound.
        Assert.Equal(new[] { "Effect_UI_GetCoin", "Effect_UI_Success" }, GameSoundManager.Instance.Playing.Values);
        Assert.Equal(new[] { "65%", "100", "42s", "200", "12", "300", "27%", "1234567", "50" },
            new[] { "mLeftNum1", "mLeftNum2", "mTimeNum1", "mTimeNum2", "mSlashNum1", "mSlashNum2", "mSlashMaxNum1", "mMaxScoreText", "mGoldNumText" }.Select(name => Text(success, name)));
        // The gold starts at 0, and going from 1 stored star to 3 pays the 50 shown in the label.
        Assert.Equal(50, Common.Gold);
        Assert.All(new[] { "starsObjects0", "starsObjects1", "starsObjects2", "newScoreObj" }, name => Assert.True(Child(success, name).activeSelf));
    }

    [Fact]
    public void A_worse_battle_pays_nothing_and_keeps_the_saved_best()
    {
        // Both the score and the stars fall short of the saved 5000 and 3.
        Win(1, 1000, 2, oldScore: 5000, oldStars: 3);
        Assert.Equal((5000, 3), (Statistics.instance.LevelData.maxScore, Level.GetLevelDataStar(1)));
        // No coin sound plays when nothing is paid.
        Assert.Equal(new[] { "Effect_UI_Success" }, GameSoundManager.Instance.Playing.Values);
        Assert.Equal(("0", 0), (Text(success, "mGoldNumText"), Common.Gold));
        // Two stars show, from starsObjects0 and starsObjects1, and the new-score marker stays
        // hidden.
        Assert.Equal((true, false, false), (Child(success, "starsObjects1").activeSelf, Child(success, "starsObjects2").activeSelf, Child(success, "newScoreObj").activeSelf));
    }

    [Fact]
    public void Score_counts_up_with_every_thousands_separator_while_the_number_sound_plays()
    {
        Win(1, 1234567, 3);
        // 11 steps pass before the number sound is expected to be playing.
        Wait(1.1f);
        Assert.Contains("Effect_UI_Number", GameSoundManager.Instance.Playing.Values);
        // Checks the label's format before each 0.1 s step, 60 times in all, which covers 6 s of
        // the count-up.
        for (int frame = 0; frame < 60; frame++, Wait(0.1f))
        {
            Assert.Matches(@"^\d{1,3}(,\d{3})*$", Text(success, "scoreText"));
        }

        Assert.Equal("1,234,567", Text(success, "scoreText"));
        // The number sound stops once the count reaches the final score.
        Assert.DoesNotContain("Effect_UI_Number", GameSoundManager.Instance.Playing.Values);
    }

    [Fact]
    public void Star_particles_play_on_each_earned_star_and_go_on_close()
    {
        Win(1, 900, 2);
        // Three calls with only two stars earned still yield just two particle systems.
        for (int call = 0; call < 3; call++)
        {
            success.CreateStarParticle();
        }

        ParticleSystem[] particles = success.GetComponentsInChildren<ParticleSystem>();
        // Each particle system sits under the star it marks, one under starsObjects0 and one under
        // starsObjects1.
        Assert.Equal(new[] { "starsObjects0", "starsObjects1" }, particles.Select(p => p.transform.parent.gameObject.name));
        Assert.All(particles, particle => Assert.True(particle.isPlaying));
        BattleWindowManager.Instance.CloseMessageBox(success);
        // Closing the box removes the particle systems from the form.
        Assert.Empty(success.GetComponentsInChildren<ParticleSystem>());
    }

    [Fact]
    public void Details_button_toggles_details_and_gold()
    {
        Win(1, 900, 2);
        success.OnDetailButtonClick();
        Assert.Equal((true, false), (Child(success, "mDetailContent").activeSelf, Child(success, "GoldContenTrans").activeSelf));
        // A second click puts both sections back.
        success.OnDetailButtonClick();
        Assert.Equal((false, true), (Child(success, "mDetailContent").activeSelf, Child(success, "GoldContenTrans").activeSelf));
    }

    [Fact]
    public void Phase_two_unlocks_once_every_level_of_phase_one_has_a_star()
    {
        // With this test data, a star on level 1 alone leaves phase 2 locked, and a star on level
        // 2 as well unlocks it.
        Win(1, 900, 1);
        Assert.False(Level.IsUnlockPhase(2));
        Win(2, 900, 1);
        Assert.True(Level.IsUnlockPhase(2));
    }

    [Theory]
    [InlineData(1, "OnCloseButtonClick", "analytics level_end level=1 to=complete-close|GameChangeToLoad 2")]
    [InlineData(2, "OnCloseButtonClick", "analytics level_end level=2 to=complete-close|GameChangeToLoad 2")]
    [InlineData(1, "OnRestarButtonClick", "analytics level_enter level=1 isPass=2 isEnter=success-re|analytics level_end level=1 to=restart|GameRefreshBattle 1")]
    [InlineData(1, "OnNextButtonClick", "analytics level_enter level=2 isPass=2 isEnter=success-next|analytics level_end level=1 to=next|GameRefreshBattle 2")]
    [InlineData(4, "OnNextButtonClick", "ad interstitial shown|analytics Interstitial level=4 from=next|analytics level_end level=4 to=complete-close|GameChangeToLoad 4")]
    public void Each_way_out_quits_then_after_the_animation_tells_the_game_and_closes(int level, string button, string told)
    {
        // Every case wins with 900 points and 2 stars.
        Win(level, 900, 2);
        Log();
        success.GetType().GetMethod(button).Invoke(success, null);
        // 0.3 s (3 steps) is enough for the out animation to end.
        Wait(0.3f);
        // UIQuit is always logged first. In the level 4 case, next shows an interstitial and then
        // loads level 4 instead of refreshing the battle.
        Assert.Equal(("UIQuit|" + told).Split('|'), Log());
        Assert.False(IsOpen(success));
    }
}
