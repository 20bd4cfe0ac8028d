using System.Runtime.CompilerServices;
using TMPro;
using UnityGameFramework.Runtime;

namespace GameSlash
{
    public static class GameEntry
    {
        public static EventComponent Event = new EventComponent();
        public static DataTableComponent DataTable = new DataTableComponent();
        public static ResourceComponent Resource = new ResourceComponent();
        public static SdkComponent Sdk = new SdkComponent();
        public static LocalizeComponent LocalizeComponent = new LocalizeComponent();
    }

    public static class UINameConst
    {
        public const string BattleUI = "BattleUI";
        public const string BattlePauseUI = "BattlePauseUI";
        public const string LifeItemsUI = "LifeItemsUI";
        public const string BattleShopUI = "BattleShopUI";
        public const string BattleSuccessUI = "BattleSuccessUI";
        public const string BattleFailUI = "BattleFailUI";
        public const string TipUI = "TipUI";
    }

    public static class Utility
    {
        public static class Asset
        {
            public static string GetUIItemsAsset(string assetName)
            {
                return $"Assets/UIItems/{assetName}.prefab";
            }
        }
    }

    public class LocalizeComponent
    {
        /// <summary>The text each label had from its prefab, before any parameter was put in.</summary>
        private readonly ConditionalWeakTable<TextMeshProUGUI, string> templates = new ConditionalWeakTable<TextMeshProUGUI, string>();

        /// <summary>Shows the label's template with {name} replaced by value.</summary>
        public void SetParam(TextMeshProUGUI label, string name, string value)
        {
            label.text = templates.GetValue(label, first => first.text).Replace("{" + name + "}", value);
        }
    }
}
