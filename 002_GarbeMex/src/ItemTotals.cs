using System.Collections;

public class ItemTotals : IMediaSource
{
	private ItemList itemList;

	public ItemTotals(IList items)
	{
		this.itemList = new ItemList(items);
	}

	double IMediaSource.GetTotalDuration()
	{
		double num = 0.0;
		foreach (ITrackInfo track in this.itemList)
		{
			num += track.GetDuration();
		}
		return num;
	}

	IItemCollection IMediaSource.GetItems()
	{
		return this.itemList;
	}
}
