using System.Globalization;
using System.Linq;
using GameFramework.DataTable;

namespace GameSlash
{
    /// <summary>A row of the levels table.</summary>
    public class DRLevels : IDataRow
    {
        public int Id { get; private set; }
        public int Phase { get; private set; }
        /// <summary>The level's target percent.</summary>
        public int Percent { get; private set; }
        /// <summary>The gold paid for each star, the first star's first.</summary>
        public int[] Reward { get; private set; }

        public void Parse(string[] columns)
        {
            Id = int.Parse(columns[0]);
            Phase = int.Parse(columns[1]);
            Percent = int.Parse(columns[2]);
            Reward = columns[3].Split(',').Select(int.Parse).ToArray();
        }
    }

    /// <summary>A row of the params table: a value by its key.</summary>
    public class DRParam : IDataRow
    {
        public int Id { get; private set; }
        public string Key { get; private set; }
        public string Value { get; private set; }

        public void Parse(string[] columns)
        {
            Id = int.Parse(columns[0]);
            Key = columns[1];
            Value = columns[2];
        }

        public static int GetIntParam(string key)
        {
            return int.Parse(GetParam(key), CultureInfo.InvariantCulture);
        }

        public static float GetFloatParam(string key)
        {
            return float.Parse(GetParam(key), CultureInfo.InvariantCulture);
        }

        private static string GetParam(string key)
        {
            return GameEntry.DataTable.GetDataTable<DRParam>().GetAllDataRows().First(row => row.Key == key).Value;
        }
    }
}
