using SlashUIFramework;
using GameSlash;

public class BattlePauseUIContext : UIContext
{
    /// <summary>
    /// Opens the pause panel in the battle message layer.
    /// </summary>
    public BattlePauseUIContext() : base(UINameConst.BattlePauseUI, UIFormat.Battle_Message)
    {

    }
}
