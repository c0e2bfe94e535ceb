// Stand-in for the purchase analytics plug-in (GameOfWhales): purchases are only recorded in a list.
using System.Collections.Generic;

public class GameOfWhales
{
    public class Purchase
    {
        public string sku, currency, transactionID, receipt;
        public float price;
    }

    public static readonly GameOfWhales Instance = new GameOfWhales();

    readonly List<Purchase> m_Purchases = new List<Purchase>();

    public IList<Purchase> Purchases
    {
        get { return m_Purchases.AsReadOnly(); }
    }

    public void InAppPurchased(string sku, float price, string currency, string transactionID, string receipt)
    {
        m_Purchases.Add(new Purchase { sku = sku, price = price, currency = currency, transactionID = transactionID, receipt = receipt });
    }
}
