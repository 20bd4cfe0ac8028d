using GameFramework.Event;

namespace GameSlash
{
    /// <summary>An event with an id of its own type's.</summary>
    public abstract class GameEvent<T> : GameEventArgs where T : GameEvent<T>
    {
        public static readonly int EventId = typeof(T).GetHashCode();
        public override int Id => EventId;
    }

    public enum BridgeState
    {
        UIPause,
        UIResume,
        UIQuit,
        UIRelive
    }

    /// <summary>What a screen tells the battle.</summary>
    public class UItoGameEvent : GameEvent<UItoGameEvent>
    {
        public BridgeState State { get; }
        public UItoGameEvent(BridgeState state) => State = state;
    }

    /// <summary>Asks the game to start a battle on Level.</summary>
    public class GameRefreshBattle : GameEvent<GameRefreshBattle>
    {
        public DRLevels Level { get; }
        public GameRefreshBattle(DRLevels level) => Level = level;
    }

    /// <summary>Asks the game to leave the battle for the load screen, toward Level.</summary>
    public class GameChangeToLoad : GameEvent<GameChangeToLoad>
    {
        public DRLevels Level { get; }
        public GameChangeToLoad(DRLevels level) => Level = level;
    }

    /// <summary>The battle shop has closed: the revive countdown goes on.</summary>
    public class GameReliveUIEventArgs : GameEvent<GameReliveUIEventArgs>
    {
    }

    /// <summary>The gold has changed.</summary>
    public class ResourceBarRefreshEventArgs : GameEvent<ResourceBarRefreshEventArgs>
    {
    }

    /// <summary>How an ad of the given type ended.</summary>
    public class AdEventArgs : GameEvent<AdEventArgs>
    {
        public readonly Ad.AD_Type type;
        public readonly bool isSuccess;

        public AdEventArgs(Ad.AD_Type type, bool isSuccess)
        {
            this.type = type;
            this.isSuccess = isSuccess;
        }
    }
}
