/*
 * Wraps a caller-supplied IList as an item collection that rejects writes. Enumeration goes
 * through a nested enumerator that casts each element to BaseItem. Name lookup walks that
 * enumerator for a file-path match, and index lookup reads the list directly.
 */
using System;
using System.Collections;
using GarbeMex;

public partial class ItemList : IItemCollection
{
	private IList items;

	public ItemList(IList items)
	{
		this.items = items;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return new ItemList.ItemEnumerator(this.items.GetEnumerator());
	}

	public ITrackInfo GetItemByName(string name)
	{
		IEnumerator enumerator = ((IEnumerable)this).GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				ITrackInfo item = (ITrackInfo)enumerator.Current;
				// Uses ordinal string equality. The first match wins, and null is returned when
				// nothing matches.
				if (item.GetFilePath() == name)
				{
					return item;
				}
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return null;
	}

	public ITrackInfo GetItemByIndex(int index)
	{
		// Elements that are not ITrackInfo yield null rather than throwing.
		return this.items[index] as ITrackInfo;
	}

	public void SetItem(int index, ITrackInfo item)
	{
		throw new NotSupportedException();
	}

	int IItemCollection.Count()
	{
		return this.items.Count;
	}

	private sealed class ItemEnumerator : IEnumerator, ICloneable
	{
		private IEnumerator inner;

		internal ItemEnumerator(IEnumerator inner)
		{
			this.inner = inner;
		}

		object ICloneable.Clone()
		{
			// The copy is shallow, so the clone shares the inner enumerator and advancing either
			// one advances both.
			return base.MemberwiseClone();
		}

		bool IEnumerator.MoveNext()
		{
			return this.inner.MoveNext();
		}

		void IEnumerator.Reset()
		{
			this.inner.Reset();
		}

		object IEnumerator.Current
		{
			get
			{
				return (BaseItem)this.inner.Current;
			}
		}
	}
}
