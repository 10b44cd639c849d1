/*
 * Buys products through the purchase box against the test store, which refuses payment until
 * ApproveForTest allows a product.
 */
using UnityEngine;
using Xunit;

public class StoreTests
{
    [Fact]
    public void PurchasesGoThroughOnlyWhenPaid()
    {
        using Game game = new Game("Anna Berg");
        InAppPurchase_Manager inApp = Game.Find<InAppPurchase_Manager>("InAppPurchase");
        game.Run("PurchaseButton");
        Assert.Equal(1, Game.Find<CanvasGroup>("PurchaseMessageBox").alpha);
        // Unapproved, both buy buttons fail and close the box, changing neither the premium flag
        // nor the 9 credits.
        Assert.Contains("[Product Purchase Failed] 1 Nicht bezahlt", game.Run("BuyButton", "wait 1", "BuyButton_small", "wait 1"));
        Assert.False(inApp.mpPurchased);
        Assert.Equal(9, inApp.multiplayerGamesLeft);
        Assert.Equal(0, Game.Find<CanvasGroup>("PurchaseMessageBox").alpha);

        AndroidInAppPurchaseManager.ApproveForTest(InAppPurchase.MULTIPLAYER);
        // The approved multiplayer purchase sets premium and swaps the purchase button for a
        // premium one.
        game.Run("PurchaseButton", "BuyButton", "wait 1");
        Assert.True(inApp.mpPurchased);
        Assert.True(GameObject.Find("PremiumButton") != null && GameObject.Find("PurchaseButton") == null);

        AndroidInAppPurchaseManager.ApproveForTest(InAppPurchase.MULTIPLAYER_PACK_SMALL);
        game.Run("PurchaseButton", "BuyButton_small");
        // The small pack adds 10 credits. The save keeps the old bytes for about a second before
        // the new count is written along with both achievements, and the pack is not left as
        // owned.
        game.Until(() => inApp.multiplayerGamesLeft == 19);
        Assert.Contains("\"Bytes\":\"CQA=\"", game.Server);
        game.Run("wait 1.1");
        Assert.Contains("\"Bytes\":\"EwA=\"", game.Server);
        Assert.Contains("[\"ACHIEVEMENT_PREMIUM\",\"ACHIEVEMENT_SPIELE_PAKET\"]", game.Server);
        Assert.False(AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(InAppPurchase.MULTIPLAYER_PACK_SMALL));
    }
}
