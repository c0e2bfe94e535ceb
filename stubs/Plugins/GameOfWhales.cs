// Stand-in for the purchase analytics plug-in (GameOfWhales): there is no analytics service, so a purchase
// reported to it goes nowhere.
public class GameOfWhales
{
    public static readonly GameOfWhales Instance = new GameOfWhales();

    public void InAppPurchased(string sku, float price, string currency, string transactionID, string receipt)
    {
    }
}
