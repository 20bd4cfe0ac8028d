/*
 * Binds the LifeItemsUI form name to the battle message-box format.
 */
using SlashUIFramework;
using GameSlash;

public class BattleReliveUIContext : UIContext
{
    public BattleReliveUIContext() : base(UINameConst.LifeItemsUI, UIFormat.Battle_Message)
    {

    }
}
