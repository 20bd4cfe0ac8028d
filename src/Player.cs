using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameSlash
{
    public class LevelData
    {
        public int id, maxScore, maxStars;

        public LevelData(int id, int maxScore, int maxStars)
        {
            this.id = id;
            this.maxScore = maxScore;
            this.maxStars = maxStars;
        }
    }

    /// <summary>What the battle records, for the screens that follow it.</summary>
    public class Statistics
    {
        public static Statistics instance = new Statistics();

        /// <summary>The level's saved record as it is now.</summary>
        public LevelData LevelData;
        /// <summary>The level's saved record as it was before this battle.</summary>
        public LevelData OldLevelData;
        /// <summary>This battle's result.</summary>
        public LevelData NewLevelData;
        public DRLevels LevelStaticData;

        public int SlashAreaScore, TimeScore, SlashCount, SlashNumScore, ReliveCount, VideoReliveCount;
        public float SlashBattleTime;
        /// <summary>The largest share of the shape cut by one slash, from 0 to 1.</summary>
        public float SlashMaxPercent;
        /// <summary>The share of the shape that remains, from 0 to 1.</summary>
        public float RemainShare;

        public int GetRemainPrecent()
        {
            return Mathf.RoundToInt(RemainShare * 100);
        }

        public void LogEvent()
        {
            GameEntry.Sdk.SendEvent("level_complete", "level", NewLevelData.id, "score", NewLevelData.maxScore, "stars", NewLevelData.maxStars, "relive", ReliveCount);
        }
    }

    public static class Common
    {
        public static int Gold => PlayerPrefs.GetInt("Gold");

        /// <summary>Saves the new balance and tells the screens; a negative balance is refused.</summary>
        public static bool UpdateGold(int newGold)
        {
            if (newGold < 0)
            {
                return false;
            }

            PlayerPrefs.SetInt("Gold", newGold);
            GameEntry.Event.Fire(null, new ResourceBarRefreshEventArgs());
            return true;
        }

        /// <summary>Keeps the highest level passed.</summary>
        public static void UpdateMaxLevelId(int id)
        {
            PlayerPrefs.SetInt("MaxLevelId", Math.Max(id, PlayerPrefs.GetInt("MaxLevelId")));
        }
    }

    public class Ad
    {
        public enum AD_Type
        {
            Game_BuyItem
        }

        public static Ad instance = new Ad();

        /// <summary>A battle may be revived by video a number of times.</summary>
        public bool CheckReliveRewardVideoAD()
        {
            return Statistics.instance.VideoReliveCount < DRParam.GetIntParam("Ad_Relive_Video_Count");
        }

        /// <summary>Interstitials show from a given level on.</summary>
        public bool CheckNextLevelInterstitialAD()
        {
            return Statistics.instance.NewLevelData.id >= DRParam.GetIntParam("Ad_Interstitial_Level");
        }
    }

    public class GameSoundManager
    {
        public static GameSoundManager Instance = new GameSoundManager();

        /// <summary>The sounds started and not closed, by id.</summary>
        public readonly Dictionary<int, string> Playing = new Dictionary<int, string>();
        private int lastId;

        public int PlayUISound(string soundName, bool loop)
        {
            Playing[++lastId] = soundName;
            return lastId;
        }

        public void CloseSound(int id)
        {
            Playing.Remove(id);
        }
    }
}

namespace GameSlash.Logic
{
    public static class Level
    {
        /// <summary>Keeps the best score and the most stars of this battle and the saved record.</summary>
        public static void SaveLevel()
        {
            LevelData saved = Statistics.instance.LevelData;
            LevelData battle = Statistics.instance.NewLevelData;
            LevelData best = new LevelData(battle.id, Math.Max(saved.maxScore, battle.maxScore), Math.Max(saved.maxStars, battle.maxStars));
            PlayerPrefs.SetInt($"Level{best.id}_Score", best.maxScore);
            PlayerPrefs.SetInt($"Level{best.id}_Stars", best.maxStars);
            Statistics.instance.LevelData = best;
        }

        public static int GetLevelDataStar(int id)
        {
            return PlayerPrefs.GetInt($"Level{id}_Stars");
        }

        /// <summary>The first phase is open; a later one once every level of the phase before it has a star.</summary>
        public static bool IsUnlockPhase(int phase)
        {
            return phase <= 1 || GameEntry.DataTable.GetDataTable<DRLevels>().GetAllDataRows()
                .Where(level => level.Phase == phase - 1).All(level => GetLevelDataStar(level.Id) > 0);
        }
    }
}
