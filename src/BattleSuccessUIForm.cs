/*
 * Level-complete screen. On opening it records the new best level, saves, counts the score up over
 * frames, and shows stars, per-part scores and gold; it also flags a new record, comparing old and
 * new level data from Statistics. Gold is granted only for stars newly earned over the old data.
 * The close, restart and next buttons each fire UIQuit and play the out animation; after 0.3
 * seconds they run their action and close the box. CreateStarParticle is public, and each call
 * spawns a particle under the next earned star.
 */
using Game.GameFramework.Extensions.UI;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using GameSlash;
using GameSlash.Logic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class BattleSuccessUIForm : UGuiFormLogic
{
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI mLeftNum1;
    [SerializeField] private TextMeshProUGUI mLeftNum2;
    [SerializeField] private TextMeshProUGUI mTimeNum1;
    [SerializeField] private TextMeshProUGUI mTimeNum2;
    [SerializeField] private TextMeshProUGUI mSlashNum1;
    [SerializeField] private TextMeshProUGUI mSlashNum2;
    [SerializeField] private TextMeshProUGUI mSlashMaxNum1;
    [SerializeField] private TextMeshProUGUI mMaxScoreText;
    [SerializeField] private TextMeshProUGUI mGoldNumText;
    /// <summary>
    /// Star icons in order; index i is shown when the level has more than i stars.
    /// </summary>
    [SerializeField] private GameObject[] starsObjects = new GameObject[3];
    [SerializeField] private Image mDetailBtnImage;
    [SerializeField] private Button RestarBtn;
    [SerializeField] private Button NextBtn;
    [SerializeField]
    private GameObject newScoreObj;

    private int currentScore;
    [SerializeField]
    private float scoreLerpSpeed = 1f;

    [SerializeField]
    private GameObject mDetailContent;
    [SerializeField]
    private Transform GoldContenTrans;
    private bool isShowDetail = false;

    /// <summary>
    /// Handle of the looping count-up sound, or -1 when none is playing. OnClose stops it if the
    /// screen shuts mid-count.
    /// </summary>
    private int currScoreSoundID = -1;

    /// <summary>
    /// Last star handled by CreateStarParticle. It starts at -1 so the first call handles star 0.
    /// </summary>
    private int starIndex = -1;
    /// <summary>
    /// Spawned star particles, destroyed and cleared in OnClose.
    /// </summary>
    private List<GameObject> particleObjects = new List<GameObject>();

    private LevelData level;

    protected internal override void OnInit(object userData)
    {
        base.OnInit(userData);
        //全屏UI挡住了战斗场景，锯齿效果没必要
        Canvas canvas = GetComponent<Canvas>();
        canvas.overridePixelPerfect = true;
        canvas.pixelPerfect = false;
    }

    protected internal override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        Statistics.instance.LogEvent();
        DoRestartById("uiform_over_in");
        isShowDetail = false;
        // level must be set first, since RefreshScore and every Set call below read it.
        level = Statistics.instance.NewLevelData;
        Common.UpdateMaxLevelId(level.id);
        GameSlash.Logic.Level.SaveLevel();
        StartCoroutine(RefreshScore());
        SetStars();
        SetDetailScore();
        SetGoldText();
        ShowEndInfo();
        IsNewRecord();
        GameSlash.GameEntry.Event.Subscribe(AdEventArgs.EventId, OnADEvent);
        GameSlash.GameSoundManager.Instance.PlayUISound("Effect_UI_Success", false);
    }

    protected internal override void OnClose(object userData)
    {
        base.OnClose(userData);
        if (currScoreSoundID != -1)
        {
            GameSlash.GameSoundManager.Instance.CloseSound(currScoreSoundID);
        }

        currentScore = 0;
        currScoreSoundID = -1;
        starIndex = -1;
        RewindAnimation();

        for (int i = 0; i < particleObjects.Count; i++)
        {
            Destroy(particleObjects[i]);
        }

        Color color = mDetailBtnImage.color;
        color.a = 0;
        mDetailBtnImage.color = color;

        particleObjects.Clear();
        GameEntry.Event.Unsubscribe(AdEventArgs.EventId, OnADEvent);
    }

    void OnADEvent(object sender, GameEventArgs e)
    {
        AdEventArgs adEventArgs = (AdEventArgs)e;
        if (adEventArgs.isSuccess == false)
        {
            return;
        }
    }

    /// <summary>
    /// After a one-second pause, counts the label up to level.maxScore. Each frame it adds
    /// ceil(maxScore * 0.02 * scoreLerpSpeed) while more than 5 points remain, then writes the
    /// exact total. With maxScore 1000 and speed 1 that is 20 per frame, reaching 1000 in 50
    /// frames. With 1003 the step is ceil(20.06) = 21, and the last step is clamped to 1003.
    /// </summary>
    private IEnumerator RefreshScore()
    {
        currentScore = 0;
        scoreText.text = string.Empty;
        yield return new WaitForSeconds(1f);

        // A max score of 0 equals the reset currentScore, so the count-up is skipped and the label
        // stays empty.
        if (level == null || currentScore == level.maxScore)
        {
            if (currScoreSoundID != -1)
            {
                GameSlash.GameSoundManager.Instance.CloseSound(currScoreSoundID);
            }

            yield break;
        }

        float sp = 0.02f;

        while (level.maxScore - currentScore > 5)
        {
            // The looping number sound starts on the first step only and is stopped once the total
            // is shown.
            if (currScoreSoundID == -1)
            {
                currScoreSoundID = GameSlash.GameSoundManager.Instance.PlayUISound("Effect_UI_Number", true);
            }

            currentScore += Mathf.CeilToInt(level.maxScore * sp * scoreLerpSpeed);
            if (currentScore >= level.maxScore)
            {
                currentScore = level.maxScore;
            }

            // Every group of thousands is separated, so 1234567 shows as 1,234,567.
            scoreText.text = currentScore.ToString("#,0", CultureInfo.InvariantCulture);

            yield return new WaitForEndOfFrame();
        }

        scoreText.text = level.maxScore.ToString("#,0", CultureInfo.InvariantCulture);

        GameSlash.GameSoundManager.Instance.CloseSound(currScoreSoundID);
    }

    private void SetDetailScore()
    {
        mLeftNum1.text = string.Format("{0}%", Statistics.instance.GetRemainPrecent());
        mLeftNum2.text = Statistics.instance.SlashAreaScore.ToString();
        // The time is rounded up, so 12.1 seconds shows as 13s. The max slash fraction is
        // truncated, so 0.456 shows as 45%.
        mTimeNum1.text = Mathf.CeilToInt(Statistics.instance.SlashBattleTime) + "s";
        mTimeNum2.text = Statistics.instance.TimeScore.ToString();
        mSlashNum1.text = Statistics.instance.SlashCount.ToString();
        mSlashNum2.text = Statistics.instance.SlashNumScore.ToString();
        mSlashMaxNum1.text = (int)(Statistics.instance.SlashMaxPercent * 100) + "%";
        mMaxScoreText.text = Statistics.instance.LevelData.maxScore.ToString();
    }

    /// <summary>
    /// Compares star counts from the new and old level data; replaying without a better star count
    /// grants 0.
    /// </summary>
    private void SetGoldText()
    {
        //只有过关的时候才加金币
        int newLevelMaxStars = level.maxStars;
        int oldLevelMaxStars = Statistics.instance.OldLevelData.maxStars;
        int totalGold = 0;
        if (newLevelMaxStars > oldLevelMaxStars)//过关
        {
            DRLevels levelData = GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(level.id);
            // Sums one Reward entry per newly earned star: going from 1 to 3 stars adds Reward[1]
            // + Reward[2]. Reward needs at least maxStars entries.
            for (var i = oldLevelMaxStars; i < newLevelMaxStars; i++)
            {
                totalGold += levelData.Reward[i];
            }

            if (totalGold > 0)
            {
                GameSlash.GameSoundManager.Instance.PlayUISound("Effect_UI_GetCoin", false);
            }

            // The gold is added here, when the screen opens, not on any button.
            int updateGold = Common.Gold + totalGold;
            Common.UpdateGold(updateGold);
        }

        mGoldNumText.text = totalGold.ToString();
    }

    private void SetStars()
    {
        for (int i = 0; i < starsObjects.Length; i++)
        {
            if (level.maxStars > i)
            {
                starsObjects[i].SetActive(true);
            }
            else
            {
                starsObjects[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each call moves to the next star. While that star is within the new star count, it loads a
    /// particle for it and plays the star sound. Later calls do nothing until OnClose resets
    /// starIndex.
    /// </summary>
    public void CreateStarParticle()
    {
        starIndex++;
        if (Statistics.instance.NewLevelData.maxStars > starIndex)
        {
            // starIndex is passed as userData because the load completes later, after further
            // calls may have advanced it.
            GameSlash.GameEntry.Resource.LoadAsset(GameSlash.Utility.Asset.GetUIItemsAsset("StarsParticle"),
                new LoadAssetCallbacks(LoadAssetSuccess), starIndex);

            GameSlash.GameSoundManager.Instance.PlayUISound("Effect_UI_Star", false);
        }
    }

    private void LoadAssetSuccess(string assetName, object asset, float duration, object userData)
    {
        // userData is the star's index when its load began.
        GameObject goTemp = (GameObject)Instantiate((Object)asset, starsObjects[(int)userData].transform);
        goTemp.transform.localPosition = new Vector3(0, -71, 0);
        goTemp.GetComponentInChildren<ParticleSystem>().Play();
        particleObjects.Add(goTemp);
    }

    /// <summary>
    /// isShowDetail switches between the score breakdown and the gold panel, one shown at a time.
    /// </summary>
    private void ShowEndInfo()
    {
        mDetailContent.SetActive(isShowDetail);
        GoldContenTrans.gameObject.SetActive(!isShowDetail);
    }

    private void IsNewRecord()
    {
        // The new-record marker shows only when the new best score is strictly higher than the old
        // one.
        int oldScore = Statistics.instance.OldLevelData.maxScore;
        int newScore = Statistics.instance.NewLevelData.maxScore;
        newScoreObj.SetActive(newScore > oldScore);
    }

    /// <summary>
    /// Checks the row after the current level: it must exist and its Phase must be unlocked.
    /// </summary>
    private bool IsUnlockNextLevel(int levelid)
    {
        DRLevels levelData = GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(level.id + 1);
        return levelData != null && Level.IsUnlockPhase(levelData.Phase);
    }

    private void _NextLevel()
    {
        DRLevels levelData = GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(level.id + 1);
        // When the next level is locked or missing, this falls back to leaving for the load screen
        // with the current level, and levelData is not used.
        if (!IsUnlockNextLevel(level.id + 1))
        {
            OnBattleClose();
            return;
        }

        GameSlash.GameEntry.Sdk.SendEvent("level_enter", "level", levelData.Id.ToString(), "isPass", GameSlash.Logic.Level.GetLevelDataStar(level.id), "isEnter", "success-next");
        GameSlash.GameEntry.Sdk.SendEvent("level_end", "level", level.id.ToString(), "to", "next");
        GameSlash.GameEntry.Event.Fire(this, new GameRefreshBattle(levelData));
    }

    private void RestarLevel()
    {
        DRLevels levelData = GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(level.id);

        GameSlash.GameEntry.Sdk.SendEvent("level_enter", "level", level.id.ToString(), "isPass", GameSlash.Logic.Level.GetLevelDataStar(level.id), "isEnter", "success-re");
        GameSlash.GameEntry.Sdk.SendEvent("level_end", "level", level.id.ToString(), "to", "restart");
        GameEntry.Event.Fire(this, new GameRefreshBattle(levelData));
    }

    private void OnBattleClose()
    {
        GameSlash.GameEntry.Sdk.SendEvent("level_end", "level", level.id.ToString(), "to", "complete-close");
        GameEntry.Event.Fire(this, new GameChangeToLoad(GetDrlevel(level.id)));
    }

    private void CloseSelf()
    {
        BattleWindowManager.Instance.CloseMessageBox(this);
    }

    /// <summary>
    /// The 0.3-second wait lets the out animation play. The callback runs before the box is closed.
    /// </summary>
    private IEnumerator WaitAnimationComplete(Action callback)
    {
        yield return new WaitForSeconds(0.3f);

        if (callback != null)
        {
            callback.Invoke();
        }

        BattleWindowManager.Instance.CloseMessageBox(this);
    }

    private DRLevels GetDrlevel(int levelId)
    {
        return GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(levelId);
    }
    private void CleanUp()
    {
        GameSlash.GameEntry.Event.Fire(this, new UItoGameEvent(BridgeState.UIQuit));
    }

    public void OnDetailButtonClick()
    {
        isShowDetail = !isShowDetail;
        ShowEndInfo();
    }

    public void OnCloseButtonClick()
    {
        CleanUp();
        DoRestartById("uiform_over_out");
        // Goes to the load screen with the next level when it is unlocked, otherwise with the
        // current one.
        StartCoroutine(WaitAnimationComplete(() =>
       {
           GameSlash.GameEntry.Sdk.SendEvent("level_end", "level", level.id.ToString(), "to", "complete-close");
           if (IsUnlockNextLevel(level.id + 1))
           {
               GameEntry.Event.Fire(this, new GameChangeToLoad(GetDrlevel(level.id + 1)));
           }
           else
           {
               GameEntry.Event.Fire(this, new GameChangeToLoad(GetDrlevel(level.id)));
           }
       }));
    }

    public void OnRestarButtonClick()
    {
        CleanUp();
        DoRestartById("uiform_over_out");
        StartCoroutine(WaitAnimationComplete(RestarLevel));
    }

    public void OnNextButtonClick()
    {
        CleanUp();
        DoRestartById("uiform_over_out");
        // The interstitial is requested straight away, while the out animation plays, before the
        // next level is fired.
        if (Ad.instance.CheckNextLevelInterstitialAD())
        {
            GameEntry.Sdk.ShowInterstitialAD();
            GameEntry.Sdk.SendEvent("Interstitial", "level", level.id.ToString(), "from", "next");
        }

        StartCoroutine(WaitAnimationComplete(_NextLevel));
    }
}
