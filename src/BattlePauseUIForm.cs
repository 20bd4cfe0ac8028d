/*
 * Pause panel logic. Opening plays the "in" animation and fires UIPause. Each button records its
 * choice and then plays the "out" animation. OnOutAnimComplete fires UIResume, closes the box and
 * acts on the recorded choice. Restart and quit also fire UIQuit before the animation; resume does
 * not.
 */
using Game.GameFramework.Extensions.UI;
using GameFramework;
using GameFramework.Event;
using GameSlash;
using SlashUIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 暂停面板
/// </summary>
public class BattlePauseUIForm : UGuiFormLogic
{
    /// <summary>
    /// Which button started the out animation; OnOutAnimComplete reads it to pick the follow-up.
    /// </summary>
    private enum ClickTypeEnum
    {
        Quit,
        Restart,
        Resume
    }

    /// <summary>
    /// Defaults to Quit, so OnOutAnimComplete leaves the battle if it runs before any button has
    /// set this.
    /// </summary>
    private ClickTypeEnum clickEnum = ClickTypeEnum.Quit;
    private DRLevels level;

    protected internal override void OnInit(object userData)
    {
        base.OnInit(userData);
    }

    protected internal override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // userData must be a BoxWindowData. Its UserData should be the DRLevels row used later for
        // the restart and leave events; if it is another type, level becomes null.
        BoxWindowData windowData = (BoxWindowData)userData;
        level = windowData.UserData as DRLevels;
        DoRestartById("in");
        UnloadPreviewUIForm();
        GameEntry.Event.Fire(this, new UItoGameEvent(BridgeState.UIPause));
    }

    protected internal override void OnClose(object userData)
    {
        base.OnClose(userData);
    }

    /// <summary>
    /// 暂停面板取消按钮回调
    /// </summary>
    public void OnResumeButtonClick()
    {
        clickEnum = ClickTypeEnum.Resume;
        PlayOutAnimation();
    }

    /// <summary>
    /// 暂停面板重新开始按钮回调
    /// </summary>
    public void OnRestartButtonClick()
    {
        clickEnum = ClickTypeEnum.Restart;
        CleanUp();
        PlayOutAnimation();
    }

    /// <summary>
    /// 暂停面板退出游戏按钮回调
    /// </summary>
    public void OnChooseLevelButtonClick()
    {
        clickEnum = ClickTypeEnum.Quit;
        CleanUp();
        PlayOutAnimation();
    }

    private void PlayOutAnimation()
    {
        DoRestartById("out");
    }
    /// <summary>
    /// Public so the end of the out animation can call it. UIResume is fired for every choice
    /// before the switch, so restart and quit still unpause first.
    /// </summary>
    public void OnOutAnimComplete()
    {
        GameEntry.Event.Fire(this, new UItoGameEvent(BridgeState.UIResume));
        BattleWindowManager.Instance.CloseMessageBox(this);
        switch (clickEnum)
        {
            case ClickTypeEnum.Quit:
                OnLeaveBattle();
                break;
            case ClickTypeEnum.Restart:
                GameEntry.Event.Fire(this, new GameRefreshBattle(this.level));
                break;
            case ClickTypeEnum.Resume:
                break;
        }

        BattleWindowManager.Instance.CloseMessageBox(this);
    }

    private void OnLeaveBattle()
    {
        // The analytics event is sent before the load change, so it records the level being left.
        GameEntry.Sdk.SendEvent("level_end", "level", level.Id.ToString(), "to", "pause-close");
        GameEntry.Event.Fire(this, new GameChangeToLoad(level));
    }

    private void CleanUp()
    {
        GameEntry.Event.Fire(this, new UItoGameEvent(BridgeState.UIQuit));
    }
}
