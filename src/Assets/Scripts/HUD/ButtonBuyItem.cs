/*
 * Holds the purchase item data given to a buy button and returns it on request.
 */
using UnityEngine;

public class ButtonBuyItem : Button
{
    PurchaseItemData itemData;

	public void SetPurchaseItemData(PurchaseItemData item)
    {
        itemData = item;
    }

    public PurchaseItemData GetPurchaseItemData()
    {
        return itemData;
    }
}
