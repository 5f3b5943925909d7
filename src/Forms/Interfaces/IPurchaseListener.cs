/*
 * Callback contract told which item type was bought; RemoveAds is the only type.
 */
namespace Antenas.Forms.Interfaces;

public enum PurchaseType
{
	RemoveAds
}
public interface IPurchaseListener
{
	void ItemPurchased(PurchaseType p);
}
