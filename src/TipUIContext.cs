using SlashUIFramework;
using GameSlash;

public class TipUIContext : UIContext
{
    /// <summary>
    /// Opens a tip in the battle message layer.
    /// </summary>
    public TipUIContext() : base(UINameConst.TipUI, UIFormat.Battle_Message)
    {

    }
}
