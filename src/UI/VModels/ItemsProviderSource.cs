using System.Collections;
using Infragistics.Windows.Editors;

namespace Vitesse.UI.VModels
{
	/// <summary>
	/// Items provider for a combo editor: the items, the property shown and the property used as
	/// the editor's value. It enumerates its items too, so a grid can take it as its data source.
	/// </summary>
	public class ItemsProviderSource : ComboBoxItemsProvider, IEnumerable
	{
		public ItemsProviderSource(IEnumerable items, string displayMemberPath, string valuePath)
		{
			ItemsSource = items;
			DisplayMemberPath = displayMemberPath;
			ValuePath = valuePath;
		}

		public IEnumerator GetEnumerator()
		{
			return ItemsSource.GetEnumerator();
		}
	}
}
