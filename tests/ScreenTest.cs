/*
 * Gives each test a fresh game: the engine, player prefs, event and SDK components, window,
 * resource-bar and sound managers, and statistics are all replaced. Console output and three kinds
 * of game event are written to one StringWriter, and Log reads and empties it. The helpers open
 * forms through the window manager, find direct children by name, read their TextMeshPro text and
 * advance the engine in 0.1 s steps.
 */
using TMPro;
using UnityGameFramework.Runtime;

// The game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh game for each test; the events the game receives and the analytics go to one log.
public abstract class ScreenTest : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put back the console that was in place before this test.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();

    protected ScreenTest()
    {
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        GameEntry.Event = new EventComponent();
        GameEntry.Sdk = new SdkComponent();
        BattleWindowManager.Instance = new BattleWindowManager();
        ResourceBarManager.Instance = new ResourceBarManager();
        GameSoundManager.Instance = new GameSoundManager();
        // Defaults to level row 1 with empty level data, and tests replace these fields as they
        // need.
        Statistics.instance = new Statistics { LevelStaticData = Row(1), LevelData = new LevelData(1, 0, 0), OldLevelData = new LevelData(1, 0, 0) };
        // From here, lines the game writes with Console land in the same log as the event lines
        // below.
        Console.SetOut(log);
        // A UI event is logged as its state alone, such as "UIPause".
        GameEntry.Event.Subscribe(UItoGameEvent.EventId, (sender, e) => log.WriteLine(((UItoGameEvent)e).State));
        // Logged with the level id, such as "GameRefreshBattle 2".
        GameEntry.Event.Subscribe(GameRefreshBattle.EventId, (sender, e) => log.WriteLine($"GameRefreshBattle {((GameRefreshBattle)e).Level.Id}"));
        GameEntry.Event.Subscribe(GameChangeToLoad.EventId, (sender, e) => log.WriteLine($"GameChangeToLoad {((GameChangeToLoad)e).Level.Id}"));
    }

    public void Dispose() => Console.SetOut(console);

    // The log's lines since the last call.
    protected string[] Log()
    {
        // Splitting on the newline string and dropping empty entries removes the empty piece after
        // the last line break.
        string[] lines = log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // Clearing the builder makes the next call return only lines written after this one.
        log.GetStringBuilder().Clear();
        return lines;
    }

    protected static DRLevels Row(int id) => GameEntry.DataTable.GetDataTable<DRLevels>().GetDataRow(id);

    protected static T Open<T>(UIContext context, object userData = null) where T : UGuiFormLogic
    {
        // The cast below relies on the box just shown being the last in OpenBoxes.
        BattleWindowManager.Instance.ShowMessageBox(context, userData);
        return (T)BattleWindowManager.Instance.OpenBoxes.Last().Form;
    }

    protected static bool IsOpen(UGuiFormLogic form) => BattleWindowManager.Instance.OpenBoxes.Any(box => box.Form == form);

    /// <summary>
    /// Enumerating a Transform yields only its direct children, and First throws if no child has
    /// the name.
    /// </summary>
    protected static GameObject Child(Component form, string name) => form.transform.Cast<Transform>().First(child => child.gameObject.name == name).gameObject;

    protected static string Text(Component form, string name) => Child(form, name).GetComponent<TextMeshProUGUI>().text;

    protected static void Wait(float seconds)
    {
        // Seconds are rounded to whole 0.1 s frames, so Wait(1.2f) runs 12 steps and Wait(0.04f)
        // runs none.
        for (int frame = (int)Math.Round(seconds * 10); frame > 0; frame--)
        {
            Engine.Step(0.1f);
        }
    }
}
