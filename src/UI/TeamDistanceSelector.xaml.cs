/*
 * Editor for a team distance, exposing the chosen category and lap count as two-way-bound
 * dependency properties. The category choices come from one static list of CategoryItem objects
 * holding the team pursuit and team sprint categories with localized descriptions looked up by
 * key. The Categories provider shows each item's Description and uses its Category as the value.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Infragistics.Windows.Editors;

using Vitesse.Data;
using Vitesse.Options;

namespace Vitesse.UI
{
	/// <summary>
	/// Interaction logic for TeamDistanceSelector.xaml
	/// </summary>
	public partial class TeamDistanceSelector : UserControl
	{
		/// <summary>
		/// Registered with BindsTwoWayByDefault, so bindings to EventType and Laps write edits back
		/// to their source without Mode=TwoWay; with no default given, Laps starts at 0.
		/// </summary>
		public static readonly DependencyProperty EventTypeProperty =
            DependencyProperty.Register("EventType", typeof(RaceDistance.DistanceCategory), typeof(TeamDistanceSelector), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
		public static readonly DependencyProperty LapsProperty =
			DependencyProperty.Register("Laps", typeof(ushort), typeof(TeamDistanceSelector), new FrameworkPropertyMetadata { BindsTwoWayByDefault = true });
		/// <summary>
		/// Built once when the type is first used and shared by every instance, so the descriptions
		/// reflect the language active at that moment.
		/// </summary>
		private static List<CategoryItem> CategoryItems = new List<CategoryItem> {
			new CategoryItem(RaceDistance.DistanceCategory.TeamPursuit, Vitesse.Options.Language.GetInstance()["tp"]),
			new CategoryItem(RaceDistance.DistanceCategory.TeamSprint, Vitesse.Options.Language.GetInstance()["ts"])
		};
		
		public RaceDistance.DistanceCategory EventType {
			get { return (RaceDistance.DistanceCategory)this.GetValue(EventTypeProperty); }
			set { this.SetValue(EventTypeProperty, value); }
		}
		
		public ushort Laps {
			get { return (ushort)this.GetValue(LapsProperty); }
			set { this.SetValue(LapsProperty, value); }
		}
		
		/// <summary>
		/// A plain property with no change notification, so it is assigned in the constructor
		/// before InitializeComponent to be in place while the markup loads.
		/// </summary>
		public ComboBoxItemsProvider Categories { get; private set; }
		
		public TeamDistanceSelector() {
			this.Categories = new ComboBoxItemsProvider();
			this.Categories.DisplayMemberPath = "Description";
			this.Categories.ValuePath = "Category";
			this.Categories.ItemsSource = TeamDistanceSelector.CategoryItems;
			
			this.InitializeComponent();
		}
		
		/// <summary>
		/// Its property names must match the DisplayMemberPath and ValuePath strings set in the
		/// constructor.
		/// </summary>
		private class CategoryItem {
			public RaceDistance.DistanceCategory Category { get; private set; }
			public string Description { get; private set; }
			public CategoryItem(RaceDistance.DistanceCategory category, string description) {
				this.Category = category;
				this.Description = description;
			}
		}
	}
}
