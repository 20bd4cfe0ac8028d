// Stand-in for GameFramework / UnityGameFramework: events, resource loading and data tables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Resource;

namespace GameFramework.Event
{
    public abstract class GameEventArgs : EventArgs
    {
        public abstract int Id { get; }
    }
}

namespace GameFramework.Resource
{
    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);
    public delegate void LoadAssetFailureCallback(string assetName, string errorMessage, object userData);

    public record LoadAssetCallbacks(LoadAssetSuccessCallback Success, LoadAssetFailureCallback Failure = null);
}

namespace GameFramework.DataTable
{
    /// <summary>A row of a data table file: tab-separated columns, the first one its id.</summary>
    public interface IDataRow
    {
        int Id { get; }
        void Parse(string[] columns);
    }

    public class DataTable<T> where T : IDataRow, new()
    {
        private readonly Dictionary<int, T> rows = new Dictionary<int, T>();

        /// <summary>Reads Assets/DataTables/{name without DR}.txt; lines starting with # are comments.</summary>
        internal DataTable()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Assets", "DataTables", typeof(T).Name.Substring(2) + ".txt");
            foreach (string line in File.ReadAllLines(path).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                T row = new T();
                row.Parse(line.Split('\t'));
                rows[row.Id] = row;
            }
        }

        public T GetDataRow(int id) => rows.TryGetValue(id, out T row) ? row : default;

        public T[] GetAllDataRows() => rows.Values.ToArray();
    }
}

namespace UnityGameFramework.Runtime
{
    public class EventComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!handlers.TryGetValue(id, out var list)) handlers[id] = list = new List<EventHandler<GameEventArgs>>();
            list.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler) => handlers.GetValueOrDefault(id)?.Remove(handler);

        /// <summary>Dispatches at once, to the handlers subscribed when it was fired.</summary>
        public void Fire(object sender, GameEventArgs e)
        {
            foreach (var handler in handlers.GetValueOrDefault(e.Id)?.ToArray() ?? Array.Empty<EventHandler<GameEventArgs>>()) handler(sender, e);
        }
    }

    public class ResourceComponent
    {
        /// <summary>Loads a placeholder prefab, the asset name being its path under the program.</summary>
        public void LoadAsset(string assetName, LoadAssetCallbacks callbacks, object userData = null)
        {
            string path = Path.Combine(AppContext.BaseDirectory, assetName);
            if (File.Exists(path)) callbacks.Success(assetName, new UnityEngine.Prefab(path), 0, userData);
            else callbacks.Failure?.Invoke(assetName, "no such asset", userData);
        }
    }

    public class DataTableComponent
    {
        private readonly Dictionary<Type, object> tables = new Dictionary<Type, object>();

        public DataTable<T> GetDataTable<T>() where T : IDataRow, new()
        {
            if (!tables.TryGetValue(typeof(T), out object table)) tables[typeof(T)] = table = new DataTable<T>();
            return (DataTable<T>)table;
        }
    }
}
