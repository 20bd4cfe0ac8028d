using SlashUIFramework;
using GameSlash;

public class BattleFailUIContext : UIContext
{
    /// <summary>
    /// Opens the fail screen in the battle message layer.
    /// </summary>
    public BattleFailUIContext() : base(UINameConst.BattleFailUI, UIFormat.Battle_Message)
    {

    }
}
