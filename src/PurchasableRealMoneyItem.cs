/// <summary>
/// A product as the store lists it, with its localised title and price.
/// </summary>
public class PurchasableRealMoneyItem
{
	public string Id { get; private set; }
	public string Title { get; private set; }
	public string FormattedPrice { get; private set; }

	public PurchasableRealMoneyItem(string id, string title, string formattedPrice)
	{
		Id = id;
		Title = title;
		FormattedPrice = formattedPrice;
	}
}
