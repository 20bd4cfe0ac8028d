/*
 * Tests the shop form opened from battle. OpenShop sets the gold to 120 before opening, so the
 * label has a known value. The tests check that the shop hides the resource bar and tracks the
 * gold only while open. They also check that closing it brings back the bar and resumes a revive
 * countdown that was paused beneath it.
 */
using System.Reflection;
using TMPro;

public class ShopTests : ScreenTest
{
    private BattleShopUIForm OpenShop()
    {
        Common.UpdateGold(120);
        return Open<BattleShopUIForm>(new BattleShopUIContext());
    }

    [Fact]
    public void Opening_closes_the_resource_bar_and_shows_the_gold()
    {
        // A bar is shown first so the test can see that opening the shop clears it.
        ResourceBarManager.Instance.ShowResourceBar(new ResourceBarData(null, ResourceBarBackEnum.None, true, true));
        Assert.Equal("120", Text(OpenShop(), "mGoldText"));
        Assert.Null(ResourceBarManager.Instance.Current);
    }

    [Fact]
    public void Gold_changes_show_while_open_only()
    {
        BattleShopUIForm shop = OpenShop();
        TextMeshProUGUI label = Child(shop, "mGoldText").GetComponent<TextMeshProUGUI>();
        Common.UpdateGold(300);
        Assert.Equal("300", label.text);
        BattleWindowManager.Instance.CloseMessageBox(shop);
        // After the shop closes, the label keeps 300 even though the gold changes, so updates stop
        // on close.
        Common.UpdateGold(10);
        Assert.Equal("300", label.text);
    }

    [Fact]
    public void Closing_shows_the_resource_bar_and_resumes_a_paused_revive_countdown()
    {
        BattleReliveUIForm relive = Open<BattleReliveUIForm>(new BattleReliveUIContext(), Row(1));
        Wait(0.1f);
        // As while a reward video plays.
        relive.GetType().GetMethod("PauseTimeDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(relive, null);
        // The shop opens over the paused revive form.
        BattleShopUIForm shop = OpenShop();
        Wait(2);
        // After 2 s the label still reads 10, so the countdown stays paused while the shop is
        // open.
        Assert.Equal("10", Text(relive, "mTimeText"));
        shop.OnCloseButtonClick();
        // Closing leaves a single open box, named LifeItemsUI.
        Assert.Equal(new[] { "LifeItemsUI" }, BattleWindowManager.Instance.OpenBoxes.Select(box => box.Context.UIName));
        Assert.Equal(new ResourceBarData(null, ResourceBarBackEnum.None, true, false), ResourceBarManager.Instance.Current);
        Wait(0.5f);
        // 0.5 s is 5 steps, and the label now reads 9, so closing the shop resumed the countdown.
        Assert.Equal("9", Text(relive, "mTimeText"));
    }
}
