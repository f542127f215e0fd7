using System.Collections.ObjectModel;

namespace GalvaRen.Fluent.Extensions;

public static class ObservableCollectionExtensions
{
	/// <summary>
	/// Clears the collection, then adds items one at a time, so observers get a reset followed by
	/// one add notification per item.
	/// </summary>
	public static void ReplaceWith<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
	{
		collection.Clear();
		foreach (var item in items)
		{
			collection.Add(item);
		}
	}
}
