/*
 * Checks the gem shop's age gate and its purchases through StoreStandIn, a static class whose
 * recorded purchases last between tests until Reset. Tapping an item only initiates a purchase.
 * The server credits gems when DeliverPurchase hands over a receipt built by Receipt. A second
 * receipt for an order already credited is not credited again.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The gem shop behind the age check, and purchases through the store stand-in, which answers unpaid unless a test delivers.
[Collection("engine")]
public class ShopTests
{
    /// <summary>
    /// Builds a Google Play receipt in three layers of JSON strings: the order inside json, json
    /// and a signature inside Payload, and Payload inside the outer object.
    /// </summary>
    private static string Receipt(string order, string product) => JsonConvert.SerializeObject(new
    {
        Store = "GooglePlay", TransactionID = order,
        Payload = JsonConvert.SerializeObject(new { json = JsonConvert.SerializeObject(new { orderId = order, productId = product }), signature = "c2lnbmVk" }),
    });

    [Fact]
    public void AGemPurchaseIsCreditedAndConfirmedOnlyOnceTheStoreDeliversIt()
    {
        // Clears the purchases that earlier tests left in the static store.
        StoreStandIn.Reset();
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        // A stored birthday skips the age dialog, so the shop opens at once.
        PlayerPrefs.SetString("prefix_playerprefs_birthday", "19900101");
        Journey.TapGems();
        var items = Journey.ShopItems(_ => { });
        Player.Tap(items[1], "_submit");
        // Without a delivery the purchase fails, though it is recorded as initiated and not
        // confirmed.
        Assert.Equal("購入に失敗しました。", Journey.PurchaseMessage());
        Assert.Equal(new[] { "gem_600" }, StoreStandIn.InitiatedPurchases);
        Assert.Empty(StoreStandIn.ConfirmedPurchases);

        StoreStandIn.DeliverPurchase("gem_600", Receipt("GPA.1", "gem_600"));
        Assert.Equal("購入が完了しました。", Journey.PurchaseMessage());
        // 600 gems go to currency 10, and the client shows the same count.
        Assert.Equal((600, 600), (server.Players.Values.Single().Currencies[10], Journey.Gems()));
        Assert.Equal(new[] { "gem_600" }, StoreStandIn.ConfirmedPurchases);

        // The same order ID again is not credited: it is left pending, not confirmed, and the
        // balance stays 600.
        StoreStandIn.DeliverPurchase("gem_600", Receipt("GPA.1", "gem_600"));
        Assert.Equal("購入に失敗しました。", Journey.PurchaseMessage());
        Assert.Equal(new[] { "gem_600" }, StoreStandIn.PendingPurchases);
        Assert.Equal(600, server.Players.Values.Single().Currencies[10]);
    }

    [Fact]
    public void TheBirthdayIsAskedOnceKeptAndSentWithTheShopList()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        Journey.TapGems();
        string confirmed = null;
        // February 29 of a leap year is entered through the dialog, and the confirmation text is
        // captured.
        Journey.EnterBirthday(2012, 2, 29, text => confirmed = text);
        var items = Journey.ShopItems(_ => { });
        Assert.Equal("Birthday to confirm: 2012年2月29日", confirmed);
        // Kept on the device as yyyyMMdd and sent to the server as a date.
        Assert.Equal("20120229", PlayerPrefs.GetString("prefix_playerprefs_birthday"));
        Assert.Equal(new System.DateTime(2012, 2, 29), server.Players.Values.Single().Birthday);
        // Under 16 the monthly limit is 5000 yen: the 6000 yen item is shown as over it.
        Assert.Equal(new[] { false, false, true }, items.Select(i => Journey.Visible(i, "_disable")));

        // A second visit finds the stored birthday and skips the dialog.
        Journey.TapGems();
        Player.Wait<ShopContentPage>();
        Assert.Null(Player.Find<AgeVerificationDialog>());
    }
}
