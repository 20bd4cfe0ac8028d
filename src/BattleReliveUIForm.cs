/*
 * Revive offer shown when a battle is lost. Two countdowns run side by side: a coroutine steps
 * whole seconds into the label, and OnUpdate drains a float that drives the fill image. Both
 * advance only while timeState is Timing. Paying coins or watching a reward video pauses the
 * countdown and ends in OnRelive, which closes the box and fires UIRelive. Letting the coroutine
 * run out, or pressing close, ends in ReliveFail, which opens the fail box. GameReliveUIEventArgs,
 * fired when BattleShopUIForm closes, resumes the countdown, and so does an ad failure.
 */
using Game.GameFramework.Extensions.UI;
using UnityEngine;
using System.Collections;
using System;
using GameSlash;
using TMPro;
using GameFramework.Resource;
using SlashUIFramework;
using UnityEngine.UI;
using GameFramework.Event;
using GameSlash.Logic;

public class BattleReliveUIForm : UGuiFormLogic
{
    [SerializeField] private TextMeshProUGUI mTimeText;
    [SerializeField] private TextMeshProUGUI mGoldText;
    [SerializeField] private TextMeshProUGUI mDesText;
    [SerializeField] private Image mTimeCdImage;
    [SerializeField] private Button mCoinButton;
    [SerializeField] private Button mVideoButton;

    private enum TimeStateEnum
    {
        None,
        Start,
        Timing,
        Pause,
        End
    }

    private DRLevels level;
    private bool isTimeOut = false;
    private bool isPlayAd = false;
    /// <summary>
    /// Start makes the next OnUpdate load cdTime and switch to Timing. Pause freezes both
    /// countdowns. None is set when the box closes.
    /// </summary>
    TimeStateEnum timeState = TimeStateEnum.Start;
    /// <summary>
    /// Seconds left for the fill image, reloaded from Revive_Time on each Start.
    /// </summary>
    private float cdTime;

    protected internal override void OnInit(object userData)
    {
        base.OnInit(userData);
    }

    protected internal override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        DoRestartById("uiform_relive_in");

        BoxWindowData windowData = (BoxWindowData)userData;

        if (windowData != null)
        {
            // A null BoxWindowData leaves level unchanged.
            level = (DRLevels)windowData.UserData;
        }

        ResourceBarManager.Instance.ShowResourceBar(new ResourceBarData(null, ResourceBarBackEnum.None, true, false));
        timeState = TimeStateEnum.Start;
        mGoldText.text = DRParam.GetIntParam("Revive_Coin").ToString();
        // The description shows Percent minus the remaining percent; for example, a Percent of 80
        // with 65 remaining shows 15.
        int remainPercent = Statistics.instance.GetRemainPrecent();
        int slashPercent = Statistics.instance.LevelStaticData.Percent;
        GameEntry.LocalizeComponent.SetParam(mDesText, "SHAPE", (slashPercent - remainPercent).ToString());

        // Only one payment button is shown: the video one when a relive video is available,
        // otherwise the coin one.
        if (Ad.instance.CheckReliveRewardVideoAD())
        {
            mCoinButton.gameObject.SetActive(false);
            mVideoButton.gameObject.SetActive(true);
        }
        else
        {
            mCoinButton.gameObject.SetActive(true);
            mVideoButton.gameObject.SetActive(false);
        }

        StartCoroutine(TimeCountDown());
        GameEntry.Event.Subscribe(AdEventArgs.EventId, OnADEvent);
        GameEntry.Event.Subscribe(GameReliveUIEventArgs.EventId, OnReliveTimeContinue);
    }

    /// <summary>
    /// Counts Revive_Time down in whole seconds, but only while timeState is Timing. In any other
    /// state it just waits a frame, so Start holds it until OnUpdate switches to Timing, and Pause
    /// freezes the number. With Revive_Time 10 the label shows 10 down to 1, one second apart, and
    /// ReliveFail runs after the last second.
    /// </summary>
    IEnumerator TimeCountDown()
    {
        int time = DRParam.GetIntParam("Revive_Time");
        while (time > 0)
        {
            if (timeState == TimeStateEnum.Timing)
            {
                mTimeText.text = time.ToString();

                if (time <= 0)
                {
                    isTimeOut = true;
                }
                time--;
                yield return new WaitForSeconds(1f);
            }

            yield return new WaitForEndOfFrame();
        }

        ReliveFail();
    }


    protected internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        base.OnUpdate(elapseSeconds, realElapseSeconds);

        switch (timeState)
        {
            case TimeStateEnum.Start:
                cdTime = DRParam.GetFloatParam("Revive_Time");
                timeState = TimeStateEnum.Timing;
                break;
            case TimeStateEnum.Timing:
                // With Revive_Time 10, after 2.5 seconds of Timing the fill is 7.5 / 10 = 0.75.
                // Clamping at zero keeps the fill from going negative.
                cdTime -= elapseSeconds;
                if (cdTime <= 0)
                {
                    cdTime = 0;
                }
                mTimeCdImage.fillAmount = cdTime / DRParam.GetFloatParam("Revive_Time");
                break;
            case TimeStateEnum.End:
                break;
        }
    }

    private void ReliveFail()
    {
        CloseSelf();
        BattleWindowManager.Instance.ShowMessageBox(new BattleFailUIContext(), level);
    }

    /// <summary>
    ///关闭按钮回调
    /// </summary>
    public void OnCloseButtonClick()
    {
        DoRestartById("uiform_relive_out");
        StartCoroutine(OnOutAnimComplete());
    }

    //金币复活
    public void OnBuyButtonClick()
    {
        // isTimeOut is reset in CloseSelf. While it is set, the purchase is refused without
        // charging.
        if (isTimeOut)
        {
            //超时不让购买
            return;
        }

        // IsEnoughCoin also takes the coins, so the timer is paused only after payment succeeds.
        // On failure the tip shows and the countdown keeps running.
        if (IsEnoughCoin())
        {
            PauseTimeDown();
            OnRelive();
        }
        else
        {
            TipWindowManager.Instance.ShowTip(new TipUIContext(), "Tips_NotGoldNoshop");
            return;
        }

    }


    /// <summary>
    /// Subtracts Revive_Coin from Common.Gold and lets Common.UpdateGold decide whether the new
    /// total is accepted. When it is, the coins are spent and ReliveCount goes up here, so call
    /// this only when actually buying.
    /// </summary>
    private bool IsEnoughCoin()
    {
        int gold = DRParam.GetIntParam("Revive_Coin");
        int afterGold = Common.Gold - gold;

        if (Common.UpdateGold(afterGold))
        {
            Statistics.instance.ReliveCount++;
            return true;
        }
        else
        {
            return false;
        }
    }

    //广告复活
    public void OnVideoButtonClick()
    {
        // isPlayAd blocks repeat taps while an ad is pending. It is cleared when the video is not
        // ready, when the ad fails, or in CloseSelf.
        if (isPlayAd)
        {
            return;
        }
        isPlayAd = true;
        if (GameEntry.Sdk.IsRewardVideoReady())
        {
            PauseTimeDown();
            GameEntry.Sdk.ShowRewardAD();
        }
        else
        {
            isPlayAd = false;
            TipWindowManager.Instance.ShowTip(new TipUIContext(), "Tips_VideoUnready");
        }
    }

    /// <summary>
    /// Result of the reward video. Only events of type Game_BuyItem are handled; other ad results
    /// are ignored.
    /// </summary>
    void OnADEvent(object sender, GameEventArgs e)
    {
        AdEventArgs adEventArgs = (AdEventArgs)e;
        if (adEventArgs.type != Ad.AD_Type.Game_BuyItem)
        {
            return;
        }

        // A failed ad resumes the countdown from where PauseTimeDown froze it.
        if (adEventArgs.isSuccess == false)
        {
            isPlayAd = false;
            ContinueTimeDown();
            TipWindowManager.Instance.ShowTip(new TipUIContext(), "Tips_VideoUnready");
            return;
        }

        Statistics.instance.ReliveCount++;
        Statistics.instance.VideoReliveCount++;
        OnRelive();
    }

    /// <summary>
    /// Fired by BattleShopUIForm's close button, restarting the countdown after the shop.
    /// </summary>
    void OnReliveTimeContinue(object sender, GameEventArgs e)
    {
        timeState = TimeStateEnum.Timing;
    }


    private void ContinueTimeDown()
    {
        timeState = TimeStateEnum.Timing;
    }

    private void PauseTimeDown()
    {
        timeState = TimeStateEnum.Pause;
    }

    private bool IsPause()
    {
        return timeState == TimeStateEnum.Pause;
    }

    /// <summary>
    /// Waits 0.3 seconds for the out animation, then treats the close as a failed relive.
    /// </summary>
    IEnumerator OnOutAnimComplete()
    {
        yield return new WaitForSeconds(0.3f);
        ReliveFail();
    }

    /// <summary>
    /// Resets the per-opening flags and sets None so neither countdown advances, then closes the
    /// box.
    /// </summary>
    private void CloseSelf()
    {
        timeState = TimeStateEnum.None;
        isTimeOut = false;
        isPlayAd = false;
        BattleWindowManager.Instance.CloseMessageBox(this);
    }

    /// <summary>
    /// Undoes OnOpen: hides the resource bar it showed and drops both event subscriptions, so the
    /// handlers don't run while closed.
    /// </summary>
    protected internal override void OnClose(object userData)
    {
        base.OnClose(userData);
        ResourceBarManager.Instance.CloseResourceBar();
        GameEntry.Event.Unsubscribe(AdEventArgs.EventId, OnADEvent);
        GameEntry.Event.Unsubscribe(GameReliveUIEventArgs.EventId, OnReliveTimeContinue);
        RewindAnimation();
    }

    /// <summary>
    /// Shared ending for coin and video relives: analytics event, close, then UIRelive for the
    /// battle side.
    /// </summary>
    public void OnRelive()
    {
        GameEntry.Sdk.SendEvent("video", "level", Statistics.instance.LevelData.id, "from", "relive");
        CloseSelf();
        GameEntry.Event.Fire(this, new UItoGameEvent(BridgeState.UIRelive));
    }
}
