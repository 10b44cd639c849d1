/*
 * Handles Android in-app billing for two products: a premium unlock and a ten-game pack. On its
 * first call, init subscribes the purchase, consume and setup handlers and loads the store. Once
 * setup succeeds, product details are retrieved, UpdateStoreData applies what the inventory
 * already holds, and isInited is set. A bought game pack is consumed at once, and only the consume
 * callback adds the games. Premium sets the manager's flag, swaps the menu button and unlocks an
 * achievement. init needs InAppPurchase_Manager and SaveGames on the same GameObject.
 */
using UnityEngine;

public class InAppPurchase : MonoBehaviour
{
    public const string MULTIPLAYER = "premium_wowquiz"; //jeweilige produktnamen(play store)
    public const string MULTIPLAYER_PACK_SMALL = "small_pack_wowquiz";

    private InAppPurchase_Manager inAppPurchase_Manager;
    private SaveGames saveGames;
    /// <summary>
    /// Static, so the billing handlers are subscribed and the store loaded only once per process;
    /// later init calls only refresh the component references.
    /// </summary>
    private static bool ListnersAdded = false;

    public void init() //wird in InAppPurchase_Manager bei awake aufgerufen
    {
        inAppPurchase_Manager = GetComponent<InAppPurchase_Manager>();
        saveGames = GetComponent<SaveGames>();
        Debug.Log("INIT INAPPPURCHASE");
        if (ListnersAdded)
        {
            return;
        }

        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        AndroidInAppPurchaseManager.Instance.LoadStore();
        ListnersAdded = true;
    }

    public static void purchase(string SKU) //normaler inapp purchase aufruf, wird nur bei premium verwendet
    {
        AndroidInAppPurchaseManager.Instance.Purchase(SKU);
    }
    public static void consume(string SKU)//normaler gekauftes produkt konsumieren aufruf, benutzt wenn ein produkt vom letztem spiel noch installiert ist
    {
        AndroidInAppPurchaseManager.Instance.Consume(SKU);
    }
    /// <summary>
    /// Becomes true only after product details load successfully; MenuManager checks it before it
    /// opens the multiplayer scene or the purchase animation.
    /// </summary>
    private static bool _isInited = false;
    public static bool isInited
    {
        get { return _isInited; }
    }

    private void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) //eigentlicher gekauft aufruf abgeschlossen
    {
        switch (purchase.SKU)
        {
            // The pack is consumable, so a successful purchase starts a consume right away; the
            // ten games are granted in OnProcessingConsumeProduct, not here.
            case MULTIPLAYER_PACK_SMALL:
                consume(MULTIPLAYER_PACK_SMALL);
                Debug.Log("PURCHASED SPIELEPAKET");
                break;
            case MULTIPLAYER:
                inAppPurchase_Manager.mpPurchased = true;
                GameObject.Find("GameManager").GetComponent<MenuManager>().ChangeButtonPremium();
                inAppPurchase_Manager.UnlockAchievement("premium");
                break;
            default:
                break;
        }
    }

    private void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        switch (purchase.SKU)
        {
            case MULTIPLAYER_PACK_SMALL:
                // With an amount of 10, the manager saves after a one-second delay; for example, 3
                // games left become 13.
                inAppPurchase_Manager.MultiplayerGamesIncrease(10);
                inAppPurchase_Manager.UnlockAchievement("spielepaket");
                break;
            default:
                break;
        }
    }

    private void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            OnProcessingPurchasedProduct(result.purchase);
        }
        else
        {
            // A failed purchase shows a native dialog with the response code and message; the log
            // line below runs for both outcomes.
            AndroidMessage.Create("Product Purchase Failed", result.response.ToString() + " " + result.message);
        }
        Debug.Log("Purchased Responce: " + result.response.ToString() + " " + result.message);
    }
    private void OnProductConsumed(BillingResult result)
    {
        if (result.isSuccess)
        {
            OnProcessingConsumeProduct(result.purchase);
        }
        else
        {
            AndroidMessage.Create("Product Cousume Failed", result.response.ToString() + " " + result.message);
        }
        Debug.Log("Cousume Responce: " + result.response.ToString() + " " + result.message);
    }

    private void OnBillingConnected(BillingResult result)
    {
        Debug.Log("INIT ONBILLINGCONNECTED");
        // Unsubscribed at once so this handler runs for a single setup result.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess)
        {
            // Subscribed before the request so the retrieval result reaches this handler.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
        }

       Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }

    private void OnRetrieveProductsFinised(BillingResult result)
    {
        Debug.Log("ONRETRIEVEPRODUCTSFINISHED INAPPPURCHASE");
        // Detached after one result, as with the setup handler.
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

        if (result.isSuccess)
        {
            UpdateStoreData();
            _isInited = true;
        }else
        {
            Debug.Log("Connection Response" + result.response.ToString() + " " + result.message);
        }
    }

    private void UpdateStoreData()
    {
        Debug.Log("UpdateStoreData");
        foreach (GoogleProductTemplate tpl in AndroidInAppPurchaseManager.Client.Inventory.Products) {
            Debug.Log("Loaded product: " + tpl.Title);
        }
        // A pack that is still owned was never consumed, so it is consumed now; the consume
        // callback then adds its ten games.
        if (AndroidInAppPurchaseManager.Instance.Inventory.IsProductPurchased(MULTIPLAYER_PACK_SMALL))
        {
            consume(MULTIPLAYER_PACK_SMALL);
        }
        // Premium is never consumed, so owning it restores the flag and the premium button on
        // every store load.
        if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(MULTIPLAYER)) {
            GameObject.Find("InAppPurchase").GetComponent<InAppPurchase_Manager>().mpPurchased = true;
            GameObject.Find("GameManager").GetComponent<MenuManager>().ChangeButtonPremium();
        }
    }
}
