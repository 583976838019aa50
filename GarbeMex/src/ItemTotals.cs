/*
 * Sums track durations over a list wrapped once in an ItemList, and returns that same wrapper as
 * the item collection.
 */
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
		double total = 0.0;
		// An empty list yields 0.0.
		foreach (ITrackInfo track in this.itemList)
		{
			total += track.GetDuration();
		}
		return total;
	}

	IItemCollection IMediaSource.GetItems()
	{
		return this.itemList;
	}
}
