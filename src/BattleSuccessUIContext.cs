/*
 * Binds the BattleSuccessUI form name to the battle message-box format.
 */
using SlashUIFramework;
using GameSlash;

public class BattleSuccessUIContext : UIContext
{
    public BattleSuccessUIContext() : base(UINameConst.BattleSuccessUI, UIFormat.Battle_Message)
    {

    }
}
