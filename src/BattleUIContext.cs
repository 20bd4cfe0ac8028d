/*
 * Binds BattleUI to Battle_Form, the battle screen format, not a message box.
 */
using UnityEngine;
using SlashUIFramework;
using GameSlash;

public class BattleUIContext : UIContext
{
    public BattleUIContext() : base(UINameConst.BattleUI, UIFormat.Battle_Form)
    {

    }
}
