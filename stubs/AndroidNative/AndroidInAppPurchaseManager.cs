// Stand-in for the plugin's Google Play store: it answers unpaid. Only a test's own call (ApproveForTest,
// not reachable from the host) lets a purchase through; the SKU is then owned for this process.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SA.Common.Pattern;

[assembly: InternalsVisibleTo("Tests")]

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
    public static event Action<BillingResult> ActionProductPurchased = delegate { };
    public static event Action<BillingResult> ActionProductConsumed = delegate { };

    static readonly HashSet<string> approved = new HashSet<string>();
    static readonly HashSet<string> owned = new HashSet<string>();

    public static AndroidInAppPurchaseManager Client { get { return Instance; } }

    public AndroidInventory Inventory { get; } = new AndroidInventory();

    /// <summary>
    /// Google Play Billing uses 0 for OK, 1 for a purchase the user cancelled and 8 for an item not
    /// owned.
    /// </summary>
    const int Ok = 0, NotPaid = 1, NotOwned = 8;

    internal static void ApproveForTest(string SKU)
    {
        approved.Add(SKU);
    }

    public void LoadStore()
    {
        Later(() => ActionBillingSetupFinished(Result(Ok, "Store verbunden", null)));
    }

    // the catalogue is empty
    public void RetrieveProducDetails()
    {
        Later(() => ActionRetrieveProducsFinished(Result(Ok, "Produkte geladen", null)));
    }

    public void Purchase(string SKU)
    {
        Later(() =>
        {
            // An owned SKU that is approved again is bought again here; Google Play would report
            // it as already owned.
            bool paid = approved.Remove(SKU);
            if (paid)
            {
                owned.Add(SKU);
            }
            ActionProductPurchased(paid ? Result(Ok, "Gekauft", SKU) : Result(NotPaid, "Nicht bezahlt", SKU));
        });
    }

    public void Consume(string SKU)
    {
        Later(() => ActionProductConsumed(owned.Remove(SKU) ? Result(Ok, "Verbraucht", SKU) : Result(NotOwned, "Nicht im Besitz", SKU)));
    }

    static BillingResult Result(int response, string message, string SKU)
    {
        return new BillingResult { isSuccess = response == Ok, response = response, message = message, purchase = new GooglePurchaseTemplate { SKU = SKU } };
    }

    public class AndroidInventory
    {
        public List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();

        public bool IsProductPurchased(string SKU)
        {
            return owned.Contains(SKU);
        }
    }
}
