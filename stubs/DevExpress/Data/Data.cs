// Stand-in for the DevExpress data types that ZenneVan uses: summary kinds, sort orders and the
// selection event. Written from the callers in DevExpressXtraGridViewsGrid and ZenneVan.
using System;

namespace DevExpress.Data
{
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

	public enum ColumnSortOrder { None, Ascending, Descending }

	public class SelectionChangedEventArgs : EventArgs
	{
	}

	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	// Marker interfaces that the project's GridView part names in its base list.
	public interface IDataControllerRelationSupport { }
	public interface IDataControllerValidationSupport { }
}

namespace DevExpress.Accessibility
{
	public interface IAccessibleGrid { }
}
