using System.Collections;

public class ItemTotals : IMediaSource
{
	private ItemList itemList;

	public ItemTotals(IList items)
	{
		this.itemList = new ItemList(items);
	}

	[System.Runtime.CompilerServices.SpecialName]
	double IMediaSource.GetSpeed()
	{
		double num = 0.0;
		foreach (ITrackInfo track in this.itemList)
		{
			num += track.GetDuration();
		}
		return num;
	}

	[System.Runtime.CompilerServices.SpecialName]
	IItemCollection IMediaSource.GetInfo()
	{
		return this.itemList;
	}
}
