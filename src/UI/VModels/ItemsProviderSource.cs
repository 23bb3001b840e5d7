using System.Collections;
using Infragistics.Windows.Editors;

namespace Vitesse.UI.VModels
{
	/// <summary>
	/// Items provider for a combo editor: the items, the property shown and the property used as
	/// the editor's value.
	/// </summary>
	public class ItemsProviderSource : ComboBoxItemsProvider
	{
		public ItemsProviderSource(IEnumerable items, string displayMemberPath, string valuePath)
		{
			ItemsSource = items;
			DisplayMemberPath = displayMemberPath;
			ValuePath = valuePath;
		}
	}
}
