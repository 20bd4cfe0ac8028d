/*
 * Shop box opened during battle. It shows its own gold label in place of the shared resource bar
 * and refreshes it on ResourceBarRefreshEventArgs. Closing restores the resource bar and fires
 * GameReliveUIEventArgs, which resumes the relive countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using GameFramework.Event;
using GameSlash;
using Game.GameFramework.Extensions.UI;
using TMPro;
using SlashUIFramework;

public class BattleShopUIForm : BaseShopUIForm
{
    [SerializeField] private TextMeshProUGUI mGoldText;

    protected internal override void OnInit(object userData)
    {
        base.OnInit(userData);
    }

    protected internal override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        GameEntry.Event.Subscribe(ResourceBarRefreshEventArgs.EventId, OnRefreshGold);

        // The shared bar stays hidden while this form's own gold label stands in for it.
        ResourceBarManager.Instance.CloseResourceBar();

        mGoldText.text = Common.Gold.ToString();
    }

    private void OnRefreshGold(object sender, GameEventArgs e)
    {
        if (mGoldText != null)
        {
            mGoldText.text = Common.Gold.ToString();
        }
    }

    protected internal override void OnClose(object userData)
    {
        base.OnClose(userData);

        GameEntry.Event.Unsubscribe(ResourceBarRefreshEventArgs.EventId, OnRefreshGold);
    }

    public void OnCloseButtonClick()
    {
        BattleWindowManager.Instance.CloseMessageBox(this);

        // Restores the bar with the same settings BattleReliveUIForm uses when it opens.
        ResourceBarManager.Instance.ShowResourceBar(new ResourceBarData(backBtnEvent: null,
           backType: ResourceBarBackEnum.None,
           isShowBack: true,
           isShowTopRight: false));

        GameEntry.Event.Fire(this, new GameReliveUIEventArgs());
    }
}
