/*
 * Binds the BattleShopUI form name to the battle message-box format.
 */
using UnityEngine;
using SlashUIFramework;
using GameSlash;

public class BattleShopUIContext : UIContext
{
    public BattleShopUIContext() : base(UINameConst.BattleShopUI, UIFormat.Battle_Message)
    {

    }
}
