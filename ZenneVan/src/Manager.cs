/*
 * Manages a list of MDBForm grid windows, each identified by the long handle that CreateForm or
 * AttachForm returns. It also holds one data provider, created in LoadStructure. Most public
 * methods look up a form by that handle, act on its grid's MainView, and hand data work to the
 * provider, so LoadStructure must run before CreateView, LoadData or any other call that uses
 * dataProvider. Grouping, sorting, hidden columns and bands, and summaries move in and out as flat
 * comma-separated strings. Grid events are raised as .NET events and, once a parent window handle
 * is set, also sent to that window as messages.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.UserSkins;
using System.Windows.Forms;

namespace ZenneVan
{
	public partial class Manager : IManager
	{
		/// <summary>
		/// Message numbers passed to SysWin32.SendMessage for the parent window; the members after
		/// the first take the next values in order, one more each.
		/// </summary>
		public enum EventMessages
		{
			DoubleClick = 11024,
			DataSourceChanged,
			SelectionChanged,
			FocusedRowChanged,
		}
		/// <summary>
		/// Each handler below raises its event first and then sends the matching message;
		/// subscribers receive no arguments.
		/// </summary>
		public event DoubleClickDelegate DoubleClick;
		public event DataSourceChangedDelegate DataSourceChanged;
		public event SelectionChangedDelegate SelectionChanged;
		public event FocusedRowChangedDelegate FocusedRowChanged;

		/// <summary>
		/// Every form registered through AttachForm; lookups scan it in order, and ClearForms
		/// empties it without disposing the forms.
		/// </summary>
		private ArrayList				m_Forms = new ArrayList();		
		/// <summary>
		/// Null until LoadStructure runs; each LoadStructure call with a known data source type
		/// replaces it with a new provider.
		/// </summary>
		private IDataProvider			dataProvider;

		/// <summary>
		/// WHERE text built from the active filter of the grid whose column menu opened the chart;
		/// chartItem_Click sets it.
		/// </summary>
		private string					m_AdditionalFilterSQL = "";

		/// <summary>
		/// Field of the column whose menu last received the chart item; GetChartFieldName returns
		/// it and it stays "" until then.
		/// </summary>
		private string					m_ChartFieldName = "";
		/// <summary>
		/// View whose column menu last received the chart item; chartItem_Click reads its filter,
		/// so the menu must have been shown first.
		/// </summary>
		private GridView				m_ChartView;

		/// <summary>
		/// An empty path makes RestoreLayoutView skip the restore for that view type.
		/// </summary>
		private string					m_BandedLayoutFile = "";
		private string					m_CardLayoutFile = "";

		/// <summary>
		/// Parent window set by LoadStructure; while it is 0 the event handlers send no messages.
		/// </summary>
		private long					m_hParentWnd;
		/// <summary>
		/// Skin name; while it is "" LoadStyle and LoadStyleForView return at once, and after any
		/// SetStyle call it is never "".
		/// </summary>
		private string					m_Style = "";
		private ArrayList				m_Styles = new ArrayList();
		private const string			m_StyleDefault = "(Default)";

		#region Localization Definitions
		/// <summary>
		/// Static, so every Manager constructor replaces it and the Localizer property returns the
		/// one from the last Manager created.
		/// </summary>
		public static Localizer			m_Localizer = null;
		private System.Resources.ResourceManager m_rm = new System.Resources.ResourceManager( "ZenneVan.L10n.msg", typeof(Manager).Assembly );
		#endregion

		/// <summary>
		/// Bonus skins are registered before any form exists, so SetStyle can select them and
		/// GetStylesList lists them.
		/// </summary>
		public Manager()
		{
			BonusSkins.Register();

			m_Localizer = new Localizer(m_rm);
		}

		public static Localizer Localizer
		{
			get { return m_Localizer; }
		}

		/// <summary>
		/// Returns 0 when building the form throws, after showing the exception message; AttachForm
		/// also returns 0 if it fails before reading the handle.
		/// </summary>
		public long CreateForm()
		{
			long handle = 0;
			try
			{
				MDBForm form = new MDBForm();
				handle = AttachForm(form);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return handle;
		}

		/// <summary>
		/// The form is added to m_Forms before its handle is read. If an exception occurs, it is
		/// swallowed: a failure while reading the handle leaves the form registered with 0
		/// returned, and a later failure still returns the handle. The double-click handler and the
		/// current skin are applied here so every registered grid reports double clicks.
		/// </summary>
		public long AttachForm(MDBForm form)
		{
			long handle = 0;
			try
			{
				m_Forms.Add(form);
				handle = form.Handle.ToInt64();

				form.Grid.DoubleClick += new EventHandler(Grid_DoubleClick);
				LoadStyle(form);
			}
			catch(Exception)
			{
			}
			return handle;
		}

		/// <summary>
		/// Unregisters the form and then disposes it, so the handle cannot be looked up afterwards.
		/// </summary>
		public void DeleteForm(long formHandle)
		{
			MDBForm form = GetFormByHandle(formHandle);
			m_Forms.Remove(form);
			form.Dispose();
		}

		/// <summary>
		/// Linear scan of the registered forms that returns the first form whose handle matches, or
		/// null when none does; callers in this class use the result without a null check.
		/// </summary>
		public MDBForm GetFormByHandle(long formHandle)
		{
			for(int i=0; i<m_Forms.Count; i++)
			{
				MDBForm	form = (MDBForm)m_Forms[i];
				if(form.Handle.ToInt32() == formHandle)
				{
					return form;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a banded or card view for the form, wires its events, restores its layout file
		/// and applies the skin. The new view is MainView only while this runs, and origView is put
		/// back at the end, so SetMainView later chooses the view to show by type from
		/// ViewCollection. The editor handlers belong to dataProvider, so LoadStructure must
		/// already have run. A GridType.None request only replaces the tooltip controller.
		/// </summary>
		public void CreateView(long formHandle, GridType gridType)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			DevExpress.XtraGrid.GridControl grid = form.Grid;
			DevExpress.XtraGrid.Repository.ViewRepositoryCollection viewRepository = grid.ViewCollection;
			DevExpress.XtraGrid.Views.Base.BaseView origView = grid.MainView;

			if(gridType == GridType.Banded)
			{
				BandedGridView	view = form.CreateBandedView();

				grid.MainView = view;
				// Even-row appearance is turned on for banded views only.
				view.OptionsView.EnableAppearanceEvenRow = true;

				view.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(view_SelectionChanged);
				view.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(view_FocusedRowChanged);
				view.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(view_ShowGridMenu);
				view.ShowCustomizationForm += new EventHandler(view_ShowCustomizationForm);

				view.ShownEditor += new EventHandler(dataProvider.View_ShownEditor);
				view.HiddenEditor += new EventHandler(dataProvider.View_HiddenEditor);
	
				RestoreLayoutView(view);
				LoadStyleForView(view);
			}
			else if(gridType == GridType.Card)
			{
				CardView	view = form.CreateCardView();

				grid.MainView = view;

				view.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(view_SelectionChanged);
				view.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(view_FocusedRowChanged);

				view.ShownEditor += new EventHandler(dataProvider.View_ShownEditor);
				view.HiddenEditor += new EventHandler(dataProvider.View_HiddenEditor);

				// The card caption format comes from the localizer before the layout file is
				// restored.
				SetCardViewMessages(view);
				RestoreLayoutView(view);
				LoadStyleForView(view);
			}		
			grid.MainView = origView;

			// A new tooltip controller is created on every call and replaces the grid's previous
			// one, with tooltips served by tooltipController_GetActiveObjectInfo.
			DevExpress.Utils.ToolTipController tooltipController = new DevExpress.Utils.ToolTipController();
			grid.ToolTipController = tooltipController;
			tooltipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(tooltipController_GetActiveObjectInfo);
		}

		/// <summary>
		/// Hands every view in the form's collection that matches the requested type to the
		/// provider for setup; GridType.None configures nothing.
		/// </summary>
		public void SetupView(long formHandle, GridType gridType)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			DevExpress.XtraGrid.Repository.ViewRepositoryCollection viewRepository = form.Grid.ViewCollection;
			for(int i=0; i<viewRepository.Count; i++)
			{
				ColumnView	viewRepositoryItem = (ColumnView)viewRepository[i];
				if(gridType == GridType.Banded && viewRepositoryItem is BandedGridView)
				{
					dataProvider.SetupView((BandedGridView)viewRepositoryItem);
				}
				else if(gridType == GridType.Card && viewRepositoryItem is CardView)
				{
					dataProvider.SetupView((CardView)viewRepositoryItem);
				}
			}
		}

		/// <summary>
		/// Switches the form to its first view of the requested type and keeps the user's place. It
		/// first saves the key values of the focused row and whether an editor was open. After the
		/// switch it locates the same record in the new view, re-applies the editable state and
		/// hides the provider's hidden columns. For example, with the record whose keys are {42}
		/// focused in the banded view, switching to Card focuses that record's card. If no view of
		/// the type exists, MainView stays as it was and the later steps act on it.
		/// </summary>
		public void SetMainView(long formHandle, GridType gridType)
		{
			DevExpress.XtraGrid.GridControl gridControl = GetFormByHandle(formHandle).Grid;
			DevExpress.XtraGrid.Repository.ViewRepositoryCollection viewRepository = gridControl.ViewCollection;

			object[] Values = null;
			bool	 keysSaved = false;

			// Read before the switch, because IsEditing belongs to the view being replaced.
			bool	isEditing = gridControl.MainView.IsEditing;

			if(gridControl.MainView is ColumnView)
			{
				keysSaved = dataProvider.GetCurrentRowKeyValues((ColumnView)gridControl.MainView, ref Values);
			}

			for(int i=0; i<viewRepository.Count; i++)
			{
				if(gridType == GridType.Banded)
				{
					if(viewRepository[i] is BandedGridView)
					{
						gridControl.MainView = viewRepository[i];
						break;
					}
				}
				else if(gridType == GridType.Card)
				{
					if(viewRepository[i] is CardView)
					{
						gridControl.MainView = viewRepository[i];
						break;
					}
				}
			}

			// Row location runs only when keys were read from the old view.
			if(keysSaved && gridControl.MainView is ColumnView)
			{
				dataProvider.LocateRowByMultipleValues((ColumnView)gridControl.MainView, Values);
			}

			// Editable is a per-view option, so the new main view gets the state of the view it
			// replaced.
			EnableEdit(formHandle, isEditing);
      
      //hide columns
      SetHideColumns(formHandle, dataProvider.GetHiddenColumns());
		}

		/// <summary>
		/// Any other kind of main view yields GridType.None.
		/// </summary>
		public GridType GetMainView(long formHandle)
		{
			DevExpress.XtraGrid.GridControl gridControl = GetFormByHandle(formHandle).Grid;

			if(gridControl.MainView is BandedGridView)
			{
				return GridType.Banded;
			}
			else if(gridControl.MainView is CardView)
			{
				return GridType.Card;
			}
			return GridType.None;
		}

		/// <summary>
		/// Stores the parent window for event messages and creates the provider: MDBClass gets an
		/// MDBDataProvider that keeps a reference to this manager, and SQLExpression gets an
		/// SQLDataProvider. Any other type keeps the previous provider, or null on the first call.
		/// The provider hears the current language once, as it does on each later SetLanguage,
		/// before it loads the structure for the connection string and class id or expression.
		/// </summary>
		public bool LoadStructure(long wndHandle, string connString, DataSourceType dataSourceType, string classIdOrExpression, out string error)
		{
			m_hParentWnd = wndHandle;

			if(dataSourceType == DataSourceType.MDBClass)
			{
				dataProvider = new MDBDataProvider(this);
			}
			else if(dataSourceType == DataSourceType.SQLExpression)
			{
				dataProvider = new SQLDataProvider();
			}
			dataProvider.OnLanguageChanged(this, new EventArgs());

			return dataProvider.LoadStructure(connString, classIdOrExpression, out error);
		}

    /// <summary>
    /// Hands loading to the provider chosen in LoadStructure.
    /// </summary>
    public bool LoadData(out string error)
		{
			return dataProvider.LoadData(out error);
		}

		/// <summary>
		/// True binds the grid to the provider's table, and false unbinds it.
		/// </summary>
		public void ConnectDataSource(long formHandle, bool applay)
		{
			DevExpress.XtraGrid.GridControl gridControl = GetFormByHandle(formHandle).Grid;
			if(applay)
			{
				gridControl.DataSource = dataProvider.GetDataTable();
			}
			else
			{
				gridControl.DataSource = null;
			}
		}

		//Chiusura dell'editor attivo
		public void CloseEditor(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			form.Grid.MainView.CloseEditor();
		}

		/// <summary>
		/// Returns 0 when the main view is not a ColumnView.
		/// </summary>
		public int GetSelectedRowCount(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			int count = 0;
			if(form.Grid.MainView is ColumnView)
			{
				count = ((ColumnView)form.Grid.MainView).SelectedRowsCount;
			}
			return count;
		}

		/// <summary>
		/// Returns false and leaves value untouched when the main view is not a ColumnView.
		/// </summary>
		public bool GetCurrentRowFieldValue(long formHandle, string fieldName, ref object value)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			bool isOK = false;
			if(form.Grid.MainView is ColumnView)
			{
				isOK = dataProvider.GetCurrentRowFieldValue((ColumnView)form.Grid.MainView, fieldName, ref value);
			}
			return isOK;
		}

		/// <summary>
		/// Only banded main views are resized; card views are left as they are.
		/// </summary>
		public void ApplayBestFit(long formHandle, int memoWidth)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			if(form.Grid.MainView is BandedGridView)
			{
				((BandedGridView)form.Grid.MainView).BestFitColumns();
				// Best fit cannot size long-text fields well: they get memoWidth.
				foreach(GridColumn column in ((BandedGridView)form.Grid.MainView).Columns)
				{
					if(dataProvider.IsColumnLongText(column.FieldName))
					{
						column.Width = memoWidth;
					}
				}
			}
		}

		/// <summary>
		/// Exports the form's main view to fileName in the chosen format. For the duration of the
		/// export it changes column visibility, numeric formats and band visibility, and a finally
		/// block always puts them back. While writing Html, Xml, Text, Docx and Pdf the application
		/// culture is en-US, so numbers and dates use its separators, while Excel and Excelx run
		/// under the current culture. An exception shows a message, copies its text into error and
		/// returns false; an unknown export type returns false with error left "".
		/// </summary>
		public bool ExportTo(long formHandle, ExportType exportType, string visibleColumns, string fileName, string separator, bool saveAll, bool exportHeader, bool exportWVP, out string error)
		{
			error = "";
			MDBForm		form = GetFormByHandle(formHandle);
			DevExpress.XtraExport.IExportProvider exportProvider = null;
			bool[] visibility = null;
			int[] visibleIndex = null;
			string[] formatString = null;
			// Grid column name separator is comm not semi-comma so index visible column:
			string[] visibleNames = visibleColumns.Split(',');
			bool[] visibilityBands = null;
			DevExpress.XtraGrid.GridControl	gridControl = form.Grid;

			DevExpress.XtraGrid.Views.BandedGrid.BandedGridView	bandedView = null;
			CardView viewCard = null;

			if(gridControl.MainView is BandedGridView)
			{
				bandedView = (BandedGridView)gridControl.MainView;
				// saveAll false limits printing to the selected rows, and exportHeader controls
				// both the column and band headers.
				bandedView.OptionsPrint.PrintHeader = exportHeader;
				bandedView.OptionsPrint.PrintBandHeader = exportHeader;
				bandedView.OptionsPrint.PrintSelectedRowsOnly = !saveAll;
				bandedView.OptionsPrint.PrintDetails = true;

				// Column visibility and order, format strings and band visibility are saved here
				// and put back in the finally block. Export only changes the on-screen layout for
				// its own duration.
				visibility = new bool[bandedView.Columns.Count];
				visibleIndex = GetVisibleIndex(bandedView);
				visibilityBands = new bool[bandedView.Bands.Count];
				formatString = new string[bandedView.Columns.Count];
				for(int i=0; i<bandedView.Columns.Count; i++)
				{
					visibility[i] = bandedView.Columns[i].Visible;
					formatString[i] = bandedView.Columns[i].DisplayFormat.FormatString;
					bool found = false;
					// Field names are compared exactly and case-sensitively, without trimming. For
					// example, visibleColumns "Code,Name" leaves only Code and Name visible, while
					// "Code, Name" would not match Name because of the space.
					for(int j=0; j<visibleNames.GetLength(0); j++)
					{
						if(visibleNames[j].CompareTo(bandedView.Columns[i].FieldName) == 0)
						{
							found = true;
							break;
						}
					}
					// Split on "" gives one empty name that matches no column, so an empty list
					// keeps the current visibility instead of hiding every column.
					if(visibleColumns.Length != 0)
					{
						bandedView.Columns[i].Visible = found;
					}

					// Unless exportWVP is set, numeric columns lose their display format for the
					// export and are written with the default number formatting.
					if(bandedView.Columns[i].DisplayFormat.FormatType == DevExpress.Utils.FormatType.Numeric && !exportWVP)
					{
						bandedView.Columns[i].DisplayFormat.FormatString = "";
					}
				}

				// Band visibility is computed from the column visibility just set. For example, a
				// band whose columns are all hidden is hidden too, and a band with any visible
				// column is shown.
				for(int i=0; i<bandedView.Bands.Count; i++)
				{
					visibilityBands[i] = bandedView.Bands[i].Visible;
					
          bool 	isVisible = false;
          for(int iCol=0; iCol<bandedView.Bands[i].Columns.Count; iCol++)
					{
						if(bandedView.Bands[i].Columns[iCol].Visible)
						{
							//If one column is visible the parent band requires to be visibile
							isVisible = true;
							break;
						}
					}
					bandedView.Bands[i].Visible = isVisible;
				}
			}
			else if(gridControl.MainView is CardView)
			{
				viewCard = (CardView)gridControl.MainView;
				viewCard.OptionsPrint.PrintSelectedCardsOnly = !saveAll;

				visibility = new bool[viewCard.Columns.Count];
				visibleIndex = GetVisibleIndex(viewCard);
				formatString = new string[viewCard.Columns.Count];
				for(int i=0; i<viewCard.Columns.Count; i++)
				{
					visibility[i] = viewCard.Columns[i].Visible;
					formatString[i] = viewCard.Columns[i].DisplayFormat.FormatString;
					bool found = false;
					for(int j=0; j<visibleNames.GetLength(0); j++)
					{
						if(visibleNames[j].CompareTo(viewCard.Columns[i].FieldName) == 0)
						{
							found = true;
							break;
						}
					}
					// Same rule as the banded case: an empty list keeps the current visibility.
					if(visibleColumns != "")
					{
						viewCard.Columns[i].Visible = found;
					}
					// Card exports always write numeric columns with the standard "F" fixed-point
					// format, whatever exportWVP says.
					if(viewCard.Columns[i].DisplayFormat.FormatType == DevExpress.Utils.FormatType.Numeric)
					{
						viewCard.Columns[i].DisplayFormat.FormatString = "F";
					}
				}
			}
			
			// Saved so the finally block can put back the culture that the export cases replace.
			System.Globalization.CultureInfo ci = System.Windows.Forms.Application.CurrentCulture;

			try
			{
				switch(exportType)
				{
					case ExportType.Html:
					{
						System.Windows.Forms.Application.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
						gridControl.ExportToHtml(fileName);
						break;
					}
					
					case ExportType.Xml:
					{
						exportProvider = new DevExpress.XtraExport.ExportXmlProvider(fileName);
						DevExpress.XtraGrid.Export.BaseExportLink exportLink = null;

						if(form.Grid.MainView is BandedGridView)
						{
							// Both ExportCellsAsDisplayText assignments run, and the later one,
							// false, is the one in effect when exporting.
							CustomBandedViewExportLink bandedViewExportLink = new CustomBandedViewExportLink(form.Grid.MainView, exportProvider);
							bandedViewExportLink.ExportAll = saveAll;
							bandedViewExportLink.exportHeader = exportHeader;
							bandedViewExportLink.ExportCellsAsDisplayText = true;
              bandedViewExportLink.ExpandAll = false;
							bandedViewExportLink.ExportDetails = true;			// without this funcion EVERYTHING will be created
							bandedViewExportLink.ExportCellsAsDisplayText = false;		// Displayable or raw information
							exportLink = bandedViewExportLink;
						}
						else if(form.Grid.MainView is CardView)
						{
							// The cast assumes a card view's CreateExportLink returns a
							// CardViewExportLink.
							DevExpress.XtraGrid.Export.CardViewExportLink viewCardExportLink = (DevExpress.XtraGrid.Export.CardViewExportLink)form.Grid.MainView.CreateExportLink(exportProvider);
							viewCardExportLink.ExportAll = saveAll;
							viewCardExportLink.ExportCellsAsDisplayText = true;
							exportLink = viewCardExportLink;
						}
						// If the main view is neither banded nor card, exportLink stays null and
						// this call throws. The catch below shows the error and returns false.
						System.Windows.Forms.Application.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
						exportLink.ExportTo(true);
						break;
					}

					case ExportType.Excel:
					{
						gridControl.ExportToXls(fileName);
						break;
					}

					case ExportType.Excelx:
					{
            gridControl.ExportToXlsx(fileName);
            break;
					}

					case ExportType.Text:
					{
						DevExpress.XtraPrinting.TextExportOptions textExportOptions = new DevExpress.XtraPrinting.TextExportOptions();
						// A null separator becomes ";", while an empty string is passed on
						// unchanged.
						textExportOptions.Separator = (separator == null) ? ";" : separator;
						System.Windows.Forms.Application.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
						gridControl.ExportToText(fileName, textExportOptions);
						break;
					}

					case ExportType.Docx:
					{
						DevExpress.XtraPrinting.DocxExportOptions wordOptions = new DevExpress.XtraPrinting.DocxExportOptions();
						System.Windows.Forms.Application.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
						gridControl.ExportToDocx(fileName, wordOptions);
						break;
					}

					case ExportType.Pdf:
					{
						System.Windows.Forms.Application.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
						gridControl.ExportToPdf(fileName);
						break;
					}

					default:
					{
						// The finally block still runs on this return and restores the layout.
						return false;
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show("Errore durante l'esportazione: " + ex.Message);
				error = ex.Message;
				return false;
			}
			finally
			{
				// Runs on every exit path, including returns from inside the switch. Format
				// strings and visibility are put back first and the column order after them,
				// because showing a column again can move it.
				System.Windows.Forms.Application.CurrentCulture = ci;

				if(bandedView != null)
				{
					for(int i=0; i<bandedView.Columns.Count; i++)
					{
						// The arrays were filled by the branch that set bandedView, so they match
						// its column count.
						bandedView.Columns[i].Visible = visibility[i];
						bandedView.Columns[i].DisplayFormat.FormatString = formatString[i];
					}
					RestoreVisibleIndex(bandedView, visibleIndex);
					for(int i=0; i<bandedView.Bands.Count; i++)
					{
						// Bands come back last, after their columns are shown again.
						bandedView.Bands[i].Visible = visibilityBands[i];
					}
				}
				else if(viewCard != null)
				{
					for(int i=0; i<viewCard.Columns.Count; i++)
					{
						viewCard.Columns[i].Visible = visibility[i];
						viewCard.Columns[i].DisplayFormat.FormatString = formatString[i];
					}
					RestoreVisibleIndex(viewCard, visibleIndex);
				}
			}

			return true;
		}

		// The place of each column among the shown ones, read before export hides any.
		private static int[] GetVisibleIndex(ColumnView view)
		{
			// A hidden column's VisibleIndex is -1, so it is saved as -1.
			int[] visibleIndex = new int[view.Columns.Count];
			for(int i=0; i<view.Columns.Count; i++)
			{
				visibleIndex[i] = view.Columns[i].VisibleIndex;
			}
			return visibleIndex;
		}

		// A column shown again goes to the end: the shown columns are put back in their order,
		// the first one first.
		private static void RestoreVisibleIndex(ColumnView view, int[] visibleIndex)
		{
			// For each position 0, 1, 2 and so on, finds the column whose saved index equals it
			// and assigns that position, so the earlier columns are placed first. Columns saved as
			// -1 are never matched. For example, saved [1, -1, 0] sets column 2 to position 0 and
			// then column 0 to position 1, and column 1 is not touched. The nested loops cost
			// columns squared steps.
			for(int index=0; index<view.Columns.Count; index++)
			{
				for(int i=0; i<view.Columns.Count; i++)
				{
					if(visibleIndex[i] == index)
					{
						view.Columns[i].VisibleIndex = index;
					}
				}
			}
		}

		/// <summary>
		/// Returns false when the main view is not a ColumnView; otherwise the provider searches
		/// for the row by its values.
		/// </summary>
		public bool LocateRow(long formHandle, object[] values)
		{
			MDBForm form = GetFormByHandle(formHandle);
			bool rowFound = false;
			if(form.Grid.MainView is ColumnView)
			{
				rowFound = dataProvider.LocateRowByMultipleValues((ColumnView)form.Grid.MainView, values);
			}
			return rowFound;
		}

		/// <summary>
		/// Field names of the grouped columns in grouping order, for example "Country,City";
		/// returns "" when nothing is grouped or the view is not a ColumnView.
		/// </summary>
		public string GetGroupData(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			string data = "";

			if(form.Grid.MainView is ColumnView)
			{
				foreach(GridColumn column in ((ColumnView)form.Grid.MainView).GroupedColumns)
				{
					if(data.Length > 0)
					{
						data += ",";
					}
					data += column.FieldName;
				}
			}
			return data;
		}

		/// <summary>
		/// Replaces the grouping of a GridView from a list like the one GetGroupData returns.
		/// BeginSort and EndSort are in try/finally, so the grid regroups once and the update is
		/// always ended. Each known field gets the current number of grouped columns as its
		/// GroupIndex, so the list order becomes the group level: "Country,City" gives Country 0
		/// and City 1. Unknown names and an empty string are skipped.
		/// </summary>
		public void SetGroupData(long	formHandle, string groupData)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is GridView)
			{
				GridView viewGrid = (GridView)form.Grid.MainView;
				try
				{
					viewGrid.BeginSort();
					viewGrid.ClearGrouping();
					string[] columnNames = groupData.Split(',');
					for(int i=0; i<columnNames.Length; i++)
					{
						GridColumn column = GridHelper.GetGridColumnByFieldName(viewGrid, columnNames[i]);
						if(column != null)
						{
							column.GroupIndex = viewGrid.GroupedColumns.Count;
						}
					}
				}
				finally
				{
					viewGrid.EndSort();
				}
			}
		}
    
    /// <summary>
    /// Return a string contains the list of hide columns, comma separated
    /// </summary>
    /// <param name="formHandle"></param>
    /// <returns></returns>
    public string GetHideColumns(long formHandle)
		{
			// Lists every hidden column in Columns order; returns "" for a view that is not a
			// ColumnView.
			MDBForm	form = GetFormByHandle(formHandle);
			string data = "";

			if(form.Grid.MainView is ColumnView)
			{
				foreach(GridColumn column in ((ColumnView)form.Grid.MainView).Columns)
				{
					if(!column.Visible)
					{   
            if (data.Length > 0)
						{
							data += ",";
						}
						data += column.FieldName;
					}
				}
			}
			return data;
		}
    /// <summary>
    /// Set the hide columns, comma separated 
    /// </summary>
    /// <param name="formHandle"></param>
    /// <param name="hideColumns"></param>
    public void SetHideColumns(long	formHandle, string hideColumns)
		{
			// Only hides: listed columns that exist become invisible, and columns not in the list
			// keep their current visibility. Unknown names are skipped.
			MDBForm	form = GetFormByHandle(formHandle);
			if(form.Grid.MainView is ColumnView)
			{
				ColumnView	columnView = (ColumnView)form.Grid.MainView;
				try
				{
					columnView.BeginSort();
					string[] columnNames = hideColumns.Split(',');
					for(int i=0; i<columnNames.Length; i++)
					{
						GridColumn column = GridHelper.GetGridColumnByFieldName(columnView, columnNames[i]);
						if(column != null)
						{
							column.Visible = false;
						}
					}
				}
				finally
				{
					columnView.EndSort();
				}
			}
		}

#region Hide Bands
		//
		// Hide Bands
		//
		public string GetHideBands(long formHandle)
		{
			// Bands are listed by caption, the key SetHideBands uses, so bands with the same
			// caption cannot be told apart.
			MDBForm	form = GetFormByHandle(formHandle);
			string data = "";

			if(form.Grid.MainView is BandedGridView)
			{
				foreach(GridBand band in ((BandedGridView)form.Grid.MainView).Bands)
				{
					if(!band.Visible)
					{
						if(data.Length > 0)
						{
							data += ",";
						}
						data += band.Caption;
					}
				}
			}
			return data;
		}

		/// <summary>
		/// Only hides bands, each looked up by caption; unknown captions are skipped and bands not
		/// listed keep their state.
		/// </summary>
		public void SetHideBands(long	formHandle, string hideBands)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			if(form.Grid.MainView is BandedGridView)
			{
				BandedGridView bandedGridView = (BandedGridView)form.Grid.MainView;
				try
				{
					bandedGridView.BeginSort();
					string[] bandNames = hideBands.Split(',');
					for(int i=0; i<bandNames.Length; i++)
					{
						GridBand gridBand = GridHelper.GetGridBandsByCaption(bandedGridView, bandNames[i]);
						if(gridBand != null)
						{
							gridBand.Visible = false;
						}
					}
				}
				finally
				{
					bandedGridView.EndSort();
				}
			}
		}
#endregion

		/// <summary>
		/// Flat list of field-and-flag pairs, where "1" means ascending and "0" descending, for
		/// example "Name,1,Date,0"; any other sort order writes an empty flag.
		/// </summary>
		public string GetSortData(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			string data = "";

			if(form.Grid.MainView is ColumnView)
			{
				foreach(GridColumnSortInfo column in ((ColumnView)form.Grid.MainView).SortInfo)
				{
					if(data.Length > 0)
					{
						data += ",";
					}
					data += column.Column.FieldName;
					data += ",";
					string sortOrder = "";
					if(column.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending)
					{
						sortOrder = "1";
					}
					else if(column.SortOrder == DevExpress.Data.ColumnSortOrder.Descending)
					{
						sortOrder = "0";
					}
					data += sortOrder;
				}
			}
			return data;
		}

		/// <summary>
		/// Rebuilds sorting from pairs like those GetSortData returns. Sorting is cleared first,
		/// and the whole update sits between BeginSort and EndSort. The pair count comes from
		/// integer division, so a trailing unpaired item is ignored: "Name,1,Date,0,X" gives 5/2 =
		/// 2 pairs. A flag other than "1" or "0" skips that column, and unknown fields are skipped.
		/// </summary>
		public void SetSortData(long formHandle, string sortData)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is ColumnView)
			{
				ColumnView gridView = (ColumnView)form.Grid.MainView;
				try
				{
					gridView.BeginSort();
					gridView.ClearSorting();
					string[] columnsSortData = sortData.Split(',');
					int columnCount = columnsSortData.Length/2;
					for(int i=0; i<columnCount; i++)
					{
						string fieldName = columnsSortData[i*2];
						GridColumn column = GridHelper.GetGridColumnByFieldName(gridView, fieldName);
						if(column != null)
						{
							string colSort = columnsSortData[i*2 + 1];
							DevExpress.Data.ColumnSortOrder sortOrder = DevExpress.Data.ColumnSortOrder.None;
							if(colSort == "1")
							{
								sortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
							}
							else if(colSort != "0")
							{
								continue;
							}
							else
							{
								sortOrder = DevExpress.Data.ColumnSortOrder.Descending;
							}
							column.SortOrder = sortOrder;
						}
					}
				}
				finally
				{
					gridView.EndSort();
				}
			}
		}

		/// <summary>
		/// Pairs of field name and summary type name, for example "Amount,Sum"; only GridView main
		/// views are read.
		/// </summary>
		public string GetTotalSummaryData(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			string data = "";

			if(form.Grid.MainView is GridView)
			{
				GridView gridView = (GridView)form.Grid.MainView;
				
				// For every column with summary get the fieldname and summary type.
				// The name is compared with the fieldname include in the xml of the layout, becose the the summary
				// column can remain although the customization had removed it
				for(int i=0; i<gridView.Columns.Count; i++)
				{
					GridColumn column = gridView.Columns[i];
          
          if (
            Utils.CompareNoCase(column.SummaryItem.FieldName, column.FieldName) == 0 &&
            column.SummaryItem.SummaryType != DevExpress.Data.SummaryItemType.None
            )
          {
            if (data.Length > 0)
            {
              data += ",";
            }
            data += column.FieldName;
            data += ",";
            data += column.SummaryItem.SummaryType.ToString();
          }
				}
			}
			return data;
		}

		/// <summary>
		/// Applies total summaries from pairs like those GetTotalSummaryData returns, leaving
		/// columns not listed unchanged. Type names are parsed case-insensitively, and an unknown
		/// name throws ArgumentException, which skips that column. A parsed None leaves the
		/// column's existing summary as it is.
		/// </summary>
		public void SetTotalSummaryData(long formHandle, string totalSummaryData)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is GridView)
			{
				GridView gridView = (GridView)form.Grid.MainView;

				string[] summaryData = totalSummaryData.Split(',');
				int columnCount = summaryData.Length/2;
				for(int i=0; i<columnCount; i++)
				{
					string columnName = summaryData[i*2];
					GridColumn column = GridHelper.GetGridColumnByFieldName(gridView, columnName);
					if(column != null)
					{
						string columnSummaryType = summaryData[i*2 + 1];
						try
						{
							DevExpress.Data.SummaryItemType summaryType = (DevExpress.Data.SummaryItemType)Enum.Parse(typeof(DevExpress.Data.SummaryItemType), columnSummaryType, true);
							
							if(summaryType != DevExpress.Data.SummaryItemType.None)
							{
								column.SummaryItem.FieldName = column.FieldName;
								string displayFormat = dataProvider.GetSummaryFormat(summaryType, column.FieldName, column.SummaryItem.GetDisplayFormatByType(summaryType, true));
								// Drops the first and last character of the provider's format, so
								// a returned "{X}" becomes "X". A format shorter than two
								// characters throws ArgumentOutOfRangeException, which the
								// ArgumentException catch also absorbs.
								displayFormat = displayFormat.Substring(1, displayFormat.Length - 2);
								column.SummaryItem.SetSummary(summaryType, displayFormat);
							}
						}
						catch(ArgumentException)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Lists only group summaries shown under a column's group footer, as field-and-type pairs
		/// in the same form as the total summaries.
		/// </summary>
		public string GetGroupSummaryData(long formHandle)
		{

      MDBForm form = GetFormByHandle(formHandle);
			string data = "";

			if (form.Grid.MainView is DevExpress.XtraGrid.Views.Grid.GridView)
			{
				DevExpress.XtraGrid.Views.Grid.GridView gridView = (DevExpress.XtraGrid.Views.Grid.GridView)form.Grid.MainView;
				for (int i = 0; i < gridView.GroupSummary.Count; i++)
				{
					DevExpress.XtraGrid.GridSummaryItem summaryItem = gridView.GroupSummary[i];
					if (summaryItem is DevExpress.XtraGrid.GridGroupSummaryItem)
					{
            DevExpress.XtraGrid.GridGroupSummaryItem groupSummary = (DevExpress.XtraGrid.GridGroupSummaryItem)summaryItem;
						if (groupSummary.ShowInGroupColumnFooter != null)
						{
							if (data.Length > 0)
							{
								data += ",";
							}
							data += groupSummary.ShowInGroupColumnFooter.FieldName;
							data += ",";
							data += groupSummary.SummaryType.ToString();
						}
          }
				}

			}
			return data;

		}

		/// <summary>
		/// Unlike the total summaries, all existing group summaries are removed first, then one new
		/// item is added per valid pair and shown under that column's group footer. The same
		/// parsing and format trimming rules apply, and failures skip the pair.
		/// </summary>
		public void SetGroupSummaryData(long formHandle, string groupSummaryData)
		{
			MDBForm	form = GetFormByHandle(formHandle);

      if(form.Grid.MainView is GridView)
      { 
				GridView gridView = (GridView)form.Grid.MainView;

        gridView.GroupSummary.Clear();

        string[] summaryData = groupSummaryData.Split(',');
        int columnCount = summaryData.Length / 2;
        for (int i = 0; i < columnCount; i++)
        {
          string columnName = summaryData[i * 2];
          GridColumn column = GridHelper.GetGridColumnByFieldName(gridView, columnName);
          if (column != null)
          {
            string columnSummaryType = summaryData[i * 2 + 1];
            try
            {
              DevExpress.Data.SummaryItemType summaryType = (DevExpress.Data.SummaryItemType)Enum.Parse(typeof(DevExpress.Data.SummaryItemType), columnSummaryType, true);
              if (summaryType != DevExpress.Data.SummaryItemType.None)
              {                
                GridGroupSummaryItem groupsummary = new GridGroupSummaryItem();
                groupsummary.FieldName = column.FieldName;
                string displayFormat = dataProvider.GetSummaryFormat(summaryType, column.FieldName, column.SummaryItem.GetDisplayFormatByType(summaryType, true));
                displayFormat = displayFormat.Substring(1, displayFormat.Length - 2);
                groupsummary.SetSummary(summaryType, displayFormat);
                groupsummary.ShowInGroupColumnFooter = column;
                gridView.GroupSummary.Add(groupsummary);
              }
            }
            catch (ArgumentException)
            {
            }
          }
        }
      }
		}

		/// <summary>
		/// Does nothing before a provider exists.
		/// </summary>
		public void ClearData()
		{
			if(dataProvider != null)
			{
				dataProvider.ClearData();
			}
		}

		public void ClearStructure()
		{
			if(dataProvider != null)
			{
				dataProvider.Clear();
			}
		}

		/// <summary>
		/// Unregisters the forms without disposing them, then clears the data and finally the
		/// structure.
		/// </summary>
		public void Clear()
		{
			ClearForms();
			ClearData();
			ClearStructure();
		}

		public void ClearForms()
		{
			m_Forms.Clear();
		}

		/// <summary>
		/// Opens the column customization window for GridView main views; for banded views wired in
		/// CreateView, view_ShowCustomizationForm keeps it on top.
		/// </summary>
		public void ColumnsCustomization(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			if(form.Grid.MainView is GridView)
			{
				GridView gridView = (GridView)form.Grid.MainView;
				gridView.ColumnsCustomization();
			}
		}

		public string GetClassIdOrExpression()
		{
			return dataProvider.GetClassIdOrExpression();
		}

		public string GetFilterSql()
		{
			return dataProvider.GetFilterSql();
		}

		public void SetFilterSql(string filterSQL)
		{
			dataProvider.SetFilterSql(filterSQL);
		}

		public void EnableEdit(long formHandle, bool enable)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is ColumnView)
			{
				((ColumnView)form.Grid.MainView).OptionsBehavior.Editable = enable;
			}
		}

		/// <summary>
		/// The navigator buttons belong to the grid, so the ColumnView check only decides whether
		/// the change happens.
		/// </summary>
		public void EnableAddDeleteRow(long formHandle, bool enable)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is ColumnView)
			{
				form.Grid.EmbeddedNavigator.Buttons.Append.Enabled = enable;
				form.Grid.EmbeddedNavigator.Buttons.Remove.Enabled = enable;
			}
		}

		public int GetRowCount()
		{
			return dataProvider.GetRowCount();
		}

		public void AddNewRow(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is ColumnView)
			{
				((ColumnView)form.Grid.MainView).AddNewRow();
			}
		}

		public void DeleteSelectedRows(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is ColumnView)
			{
				((ColumnView)form.Grid.MainView).DeleteSelectedRows();
			}
		}

		public void SetCurrentRowFieldValue(long formHandle, string fieldName, object value)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is ColumnView)
			{
				dataProvider.SetRowCellValue((ColumnView)form.Grid.MainView, fieldName, value);
			}
		}

		public bool IsEditing(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			return form.Grid.MainView.IsEditing;
		}

		/// <summary>
		/// Ends editing and saves through the provider. CloseEditor is tried first. If an editor is
		/// still open and forceSave is set, HideEditor discards its value and the method returns
		/// true without saving anything. Otherwise UpdateCurrentRow ends the row edit so pending
		/// values reach the table before UpdateData runs. When saving fails with forceSave set,
		/// RejectChanges discards every pending change of the table, not just the current row.
		/// </summary>
		public bool SaveRecord(long formHandle, bool forceSave, out string errorMsg)
		{
			errorMsg = "";
			MDBForm	form = GetFormByHandle(formHandle);
      BaseView	baseView = form.Grid.MainView;
			baseView.CloseEditor();

			if(baseView.IsEditing & forceSave)
			{
				baseView.HideEditor();
				return true;
			}

			if(baseView is ColumnView)
			{
				((ColumnView)baseView).UpdateCurrentRow();
			}

			bool isSaved = dataProvider.UpdateData(out errorMsg);
			if(!isSaved & forceSave)
			{
				dataProvider.GetDataTable().RejectChanges();
			}
			return isSaved;
		}

		public bool RefreshLookupTable(string fieldName, out string errMsg)
		{
			return dataProvider.RefreshLookupTable(fieldName, out errMsg);
		}

		/// <summary>
		/// Applies to every GridView of every registered form, banded views included, and card
		/// views are skipped.
		/// </summary>
		public void SetShowGroupingPanel(bool show)
		{
			for(int i=0; i<m_Forms.Count; i++)
			{
				MDBForm	form = (MDBForm)m_Forms[i];
				for(int j=0; j<form.Grid.Views.Count; j++)
				{
					BaseView	view = form.Grid.Views[j];
					if(view is GridView)
					{
						((GridView)view).OptionsView.ShowGroupPanel = show;
					}
				}
			}
		}
    public object GetSelectedRowValue(long formHandle, int rowIndex, string fieldName)
    {
      MDBForm form = GetFormByHandle(formHandle);
      return dataProvider.GetSelectedRowValue(form.Grid.MainView, rowIndex, fieldName);
    }
    /// <summary>
    /// Discards the open editor's value and then all pending changes of the provider's table, the
    /// table that ConnectDataSource binds to the connected forms.
    /// </summary>
    public void UndoChanges(long formHandle)
		{
			MDBForm	form = GetFormByHandle(formHandle);
			form.Grid.MainView.HideEditor();
			dataProvider.GetDataTable().RejectChanges();
		}

		#region Form di test: gestite in Initscript nel richiamante
		/// <summary>
		/// Sets the registered form's width directly.
		/// </summary>
		public void SetFormWidth(long formHandle, int width)
		{
			MDBForm form = GetFormByHandle(formHandle);
			form.Width = width;
		}

		public void SetFormHeight(long formHandle, int height)
		{
			MDBForm form = GetFormByHandle(formHandle);
			form.Height = height;
		}

		/// <summary>
		/// Shows the form's current width and height in a message box.
		/// </summary>
		public void ShowSizes(long formHandle)
		{
			MDBForm form = GetFormByHandle(formHandle);
			MessageBox.Show(String.Format("Larghezza: {0}, Altezza: {1}", form.Width, form.Height));
		}
		#endregion
		#region Handler answers
		/// <summary>
		/// Raised for double clicks on any registered grid, with 0 for both message parameters; the
		/// parent handle is passed as an int.
		/// </summary>
		private void Grid_DoubleClick(object sender, EventArgs e)
		{
			if(DoubleClick != null)
			{
				DoubleClick();
			}
			if(m_hParentWnd != 0)
			{
				SysWin32.SendMessage((int)m_hParentWnd, (int)Manager.EventMessages.DoubleClick, 0, 0);
			}
		}

		/// <summary>
		/// Serves only requests that no one has answered yet and that come from a grid with a
		/// GridView under the mouse. For a data cell, the provider builds text from the row's
		/// fields, and when that is empty the cell's display text is used. The id joins the row
		/// handle and column, so each cell counts as its own object and the tooltip changes when
		/// the mouse moves to another cell.
		/// </summary>
		private void tooltipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			// Each form's grid has its own controller: the grid under the mouse is served.
			DevExpress.XtraGrid.GridControl gridControl = e.SelectedControl as DevExpress.XtraGrid.GridControl;
			if(e.Info == null && gridControl != null)
			{
        DevExpress.XtraGrid.Views.Grid.GridView gridView = gridControl.GetViewAt(e.ControlMousePosition) as DevExpress.XtraGrid.Views.Grid.GridView;
        if (gridView == null)
        {
          return;
        }

					DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = gridView.CalcHitInfo(e.ControlMousePosition);

          if (hitInfo.InRowCell && hitInfo.InDataRow)
          {
            string tooltip = dataProvider.ParseTooltipFields(gridView.GetDataRow(hitInfo.RowHandle));

            if (string.IsNullOrEmpty(tooltip))
            {
              tooltip = gridView.GetRowCellDisplayText(hitInfo.RowHandle, hitInfo.Column);
            }                        

						string tooltipId = hitInfo.RowHandle.ToString() + " - " + hitInfo.Column;
						e.Info = new DevExpress.Utils.ToolTipControlInfo(tooltipId, tooltip);
					}
      }
		}

		/// <summary>
		/// Internal entry point that raises DataSourceChanged and sends the matching message to the
		/// parent window.
		/// </summary>
		internal void OnDataSourceChanged()
		{
			if(DataSourceChanged != null)
			{
				DataSourceChanged();
			}		
			if(m_hParentWnd != 0)
			{
				SysWin32.SendMessage((int)m_hParentWnd, (int)Manager.EventMessages.DataSourceChanged, 0, 0);
			}
		}

		/// <summary>
		/// Wired to both banded and card views in CreateView.
		/// </summary>
		private void view_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			if(SelectionChanged != null)
			{
				SelectionChanged();
			}
			if(m_hParentWnd != 0)
			{
				SysWin32.SendMessage((int)m_hParentWnd, (int)Manager.EventMessages.SelectionChanged, 0, 0);
			}
		}

		/// <summary>
		/// Wired to both banded and card views in CreateView.
		/// </summary>
		private void view_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
		{
			if(FocusedRowChanged != null)
			{
				FocusedRowChanged();
			}
			if(m_hParentWnd != 0)
			{
				SysWin32.SendMessage((int)m_hParentWnd, (int)Manager.EventMessages.FocusedRowChanged, 0, 0);
			}
		}

		/// <summary>
		/// Shows a chart of the rows the user currently sees. The active filter of the view
		/// recorded in m_ChartView is converted to WHERE text and joined with the base filter. For
		/// example, base "X" and grid "Y" give "(X) AND (Y)", and when either is empty the other is
		/// used alone. Data is reloaded, the dialog runs modally on the provider's table, and
		/// afterwards the base filter is put back and data reloaded again. Load errors are not
		/// checked.
		/// </summary>
		private void chartItem_Click(object sender, EventArgs e)
		{
			string err = "", default_where = "", current_where = "";
            //Filter of the grid whose column menu was used
            DevExpress.Data.Filtering.CriteriaOperator activeFilter = m_ChartView.ActiveFilterCriteria;
            m_AdditionalFilterSQL = DevExpress.Data.Filtering.CriteriaToWhereClauseHelper.GetDataSetWhere(activeFilter);

            //Filter
            default_where = GetFilterSql();
            // The grid filter is joined to the base SQL filter with AND, so the chart's data
            // follows what the user sees. The base filter is put back and the data reloaded after
            // the dialog closes.
            current_where = (default_where.Length > 0 && m_AdditionalFilterSQL.Length > 0) ? "(" + default_where + ") AND (" + m_AdditionalFilterSQL + ")" : default_where + m_AdditionalFilterSQL;
            dataProvider.SetFilterSql(current_where);

            LoadData(out err);

            GraphHelper graphHelper = new GraphHelper(this);
			graphHelper.setDataTable(dataProvider.GetDataTable());
			graphHelper.ShowDialog();

			//Restore condition
			dataProvider.SetFilterSql(default_where);
			LoadData(out err);
		}

		/// <summary>
		/// Handles column menus only, a handler wired to banded views in CreateView. The chart item
		/// is added only for a real column that the provider does not report as long text; with no
		/// column, enableChart stays true and no item is added. The column's field and the view are
		/// recorded for chartItem_Click before the item is added.
		/// </summary>
		private void view_ShowGridMenu(object sender, PopupMenuShowingEventArgs e)
		{
			if (e.MenuType == GridMenuType.Column)
			{
				var menu = (DevExpress.XtraGrid.Menu.GridViewColumnMenu)e.Menu;
				bool enableChart = true;
				if (menu.Column != null)
				{
					enableChart = dataProvider.IsColumnLongText(menu.Column.FieldName);
				}

				if (!enableChart)
				{
					m_ChartFieldName = menu.Column.FieldName;
					m_ChartView = (GridView)sender;

					DevExpress.Utils.Menu.DXMenuItem iChart = new DevExpress.Utils.Menu.DXMenuItem(m_Localizer["Chart"], new EventHandler(chartItem_Click))
					{
						BeginGroup = true
					};
					menu.Items.Add(iChart);
				}
			}			
		}

		public string GetChartFieldName()
		{
			return m_ChartFieldName;
		}
		
		/// <summary>
		/// Keeps the column customization window above the other windows.
		/// </summary>
		private void view_ShowCustomizationForm(object sender, EventArgs e)
		{
			if (sender is GridView)
			{
				GridView gridView = (GridView)sender;
				gridView.CustomizationForm.TopMost = true;
			}
		}
		#endregion
		#region Language
		/// <summary>
		/// Maps the one-letter codes I, E, D, P and S to it, en, de, pt and es, so "E" gives "en";
		/// any other code falls back to "it". Only the current thread's UI culture changes. After
		/// the localizer, the provider is told if it exists, and then the card captions of all
		/// forms are refreshed.
		/// </summary>
		public void SetLanguage(string a_Language)
		{
			string	culture = "it";
			switch(a_Language)
			{
				case "I":
					culture = "it";
					break;
				case "E":
					culture = "en";
					break;
				case "D":
					culture = "de";
					break;
				case "P":
					culture = "pt";
					break;
				case "S":
					culture = "es";
					break;
			}
			System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(culture);
			System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
			
			m_Localizer.CultureInfo = ci;

			// Cambio le intestazioni dei campi
			dataProvider?.OnLanguageChanged(this, new EventArgs());

			UpdateForms();
		}
		#endregion Language

		#region Save/Restore Layout
		/// <summary>
		/// Writes the main view's appearance layout to a file. A BandedGridView is also a GridView,
		/// so it takes the first branch. Errors are shown in a message box rather than thrown.
		/// </summary>
		public void SaveLayout(long formHandle, string a_FileName)
		{
			MDBForm	form = GetFormByHandle(formHandle);

			if(form.Grid.MainView is GridView)
			{
				GridView	view = (GridView)form.Grid.MainView;
				try
				{
					view.Appearance.SaveLayoutToXml(a_FileName);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			else if(form.Grid.MainView is CardView)
			{
				CardView	view = (CardView)form.Grid.MainView;
				try
				{
					view.Appearance.SaveLayoutToXml(a_FileName);
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}			
		}

		/// <summary>
		/// Tells view kinds apart by appearance class: BandedViewAppearances for banded views and
		/// CardViewAppearances for card views. Each matching view of every form is restored from
		/// its layout file.
		/// </summary>
		private void RestoreLayout(GridType a_GridType)
		{
			for(int i=0; i<m_Forms.Count; i++)
			{				
				var viewRepository = ((MDBForm)m_Forms[i]).Grid.Views;
				for(int j=0; j<viewRepository.Count; j++)
				{
					var view = viewRepository[j];
					if(a_GridType == GridType.Banded)
					{
						if(view.Appearance is BandedViewAppearances)
						{
							RestoreLayoutView(view);							
						}
					}
					else if(a_GridType == GridType.Card)
					{
						if(view.Appearance is CardViewAppearances)
						{
							RestoreLayoutView(view);
						}
					}
				}
			}
		}

		private void RestoreLayoutView(BaseView a_View)
		{
			// Card views read m_CardLayoutFile and every other view reads m_BandedLayoutFile;
			// nothing happens when the path is empty or the file does not exist.
			string fileName = (a_View.Appearance is CardViewAppearances) ? m_CardLayoutFile : m_BandedLayoutFile;
			if(fileName != "" && File.Exists(fileName))
			{
				a_View.Appearance.RestoreLayoutFromXml(fileName);
			}
		}
		#endregion

		private void SetCardViewMessages(CardView view)
		{
			// The caption format text comes from the localizer for its current culture.
			view.CardCaptionFormat = m_Localizer["cardCaptionFormat"];
		}

		/// <summary>
		/// Re-applies the localized caption format to every card view of every form after the
		/// language changes.
		/// </summary>
		private void UpdateForms()
		{
			for(int i=0; i<m_Forms.Count; i++)
			{				
				var viewRepository = ((MDBForm)m_Forms[i]).Grid.Views;
				for(int j=0; j<viewRepository.Count; j++)
				{
					var view = viewRepository[j];
					if(view is CardView)
					{
						SetCardViewMessages((CardView)view);
					}
				}
			}
		}

		#region Load/Save Skin
		/// <summary>
		/// An empty name and the localized default-style name both map to m_StyleDefault. The name
		/// is stored and applied to every form.
		/// </summary>
		public void SetStyle(string a_Style)
		{
			if(a_Style == "" || a_Style == m_Localizer["defaultStyle"])
			{
				a_Style = m_StyleDefault;
			}
			m_Style = a_Style;
			LoadStyleAllForms();
		}

		/// <summary>
		/// The first exception stops the loop and is shown, so later forms keep the previous skin.
		/// </summary>
		private void LoadStyleAllForms()
		{
			try
			{
				for(int i=0; i<m_Forms.Count; i++)
				{				
					MDBForm		form = (MDBForm)m_Forms[i];
					LoadStyle(form);
				}
			}
			catch(Exception ex)
			{
				ShowError(ex.Message);
			}
		}

		//Imposta lo stile ad ogni viewrepositor
		private void LoadStyle(MDBForm a_Form)
		{			
			if(m_Style == "")
			{
				return;
			}
			
			DevExpress.XtraGrid.GridControl	gridControl = a_Form.Grid;

			for(int j=0; j<gridControl.Views.Count; j++)
			{
				DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = m_Style;				
			}
    }

    /// <summary>
    /// Sets the same process-wide skin as LoadStyle, and any exception is swallowed.
    /// </summary>
    private void LoadStyleForView(BaseView a_View)
		{
			try
			{
				if(m_Style == "")
				{
					return;
				}

				DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = m_Style;
			}
			catch(Exception)
			{
			}
		}

		#endregion

		private void ShowError(string a_ErrMsg)
		{
			MessageBox.Show(a_ErrMsg);
		}

    #region Styles
    /// <summary>
    /// Names of all skins registered with SkinManager, including the bonus skins registered in the
    /// constructor, in the manager's enumeration order.
    /// </summary>
    public string[] GetStylesList()
		{
			string[] aStyleList = new string[DevExpress.Skins.SkinManager.Default.Skins.Count];
			int i = 0;
			foreach(DevExpress.Skins.SkinContainer style in DevExpress.Skins.SkinManager.Default.Skins)
			{
				aStyleList[i] = style.SkinName;
				i++;
			}
			return aStyleList;
		}

		public string GetStyle()
		{
			return m_Style;
		}
		#endregion

		#region Undo filters
		/// <summary>
		/// Makes sure the provider's filter table exists and then applies each column's stored
		/// filter string, as both the filter and its display text. Columns with no stored filter
		/// keep their current filter. The cast requires a ColumnView main view, and provider errors
		/// are not checked.
		/// </summary>
		public void LoadFilters(long formHandle)
		{
			string err;
			dataProvider.CheckCreateFilterTable(out err);

			ColumnView view = (ColumnView)GetFormByHandle(formHandle).Grid.MainView;

			for (int i=0; i<view.Columns.Count; i++)
			{
				string filterString = dataProvider.GetFieldFilter(view.Columns[i].FieldName, out err);
				if (filterString.Length > 0)
				{
					view.Columns[i].FilterInfo = new DevExpress.XtraGrid.Columns.ColumnFilterInfo(filterString, filterString);
				}

			}
		}
		/// <summary>
		/// For each column, compares the current filter string with the stored one and, where they
		/// differ, asks the provider to update it, passing whether nothing was stored yet. Provider
		/// errors are not checked.
		/// </summary>
		public void SaveFilters(long formHandle)
		{
			MDBForm form = GetFormByHandle(formHandle);
			string err;
			dataProvider.CheckCreateFilterTable(out err);

			ColumnView view = (ColumnView)form.Grid.MainView;

			for (int i=0; i<view.Columns.Count; i++)
			{
				string filtersave = view.Columns[i].FilterInfo.FilterString;
				string filterString = dataProvider.GetFieldFilter(view.Columns[i].FieldName, out err);

				if (filterString != filtersave)
				{
					dataProvider.UpdateFilter(view.Columns[i].FieldName, filtersave, filterString.Length <= 0, out err);
				}
			}
		}
		/// <summary>
		/// Round-trips the view layout through the provider. The current layout is saved to XML in
		/// memory, the provider returns XML built from it and the given table, and the view is
		/// restored from that result. Each step runs only while the provider reports an empty
		/// error, and the text is converted with ASCII both ways.
		/// </summary>
		public void LoadFilterHistory(long formHandle, string table)
		{
			ColumnView view = (ColumnView)GetFormByHandle(formHandle).Grid.MainView;
			MemoryStream stream = new MemoryStream();
			string newxml, err;

			dataProvider.CheckCreateStyleTable(table, out err);
			if (err == "")
			{
				view.SaveLayoutToStream(stream);

				// Load the file into a string
				newxml = new System.Text.ASCIIEncoding().GetString(stream.ToArray());
				newxml = dataProvider.LoadStyleTable(table, newxml, out err);

				if (err == "")
				{
					// Load in Memory the file
					stream = new MemoryStream(Encoding.ASCII.GetBytes(newxml));

					// Edit Layout
					view.RestoreLayoutFromStream(stream);
				}
			}
		}
		/// <summary>
		/// Saves the current layout XML of the main view into the given table; provider errors are
		/// not checked.
		/// </summary>
		public void SaveFilterHistory(long formHandle, string table)
		{
			MemoryStream stream = new MemoryStream();
			string xml, err;
			ColumnView view = (ColumnView)GetFormByHandle(formHandle).Grid.MainView;

			view.SaveLayoutToStream(stream);

			// Load the file into a string
			xml = new System.Text.ASCIIEncoding().GetString(stream.ToArray());
			dataProvider.CheckCreateStyleTable(table, out err);
			dataProvider.SaveStyleTable(table, xml, out err);
		}
		/// <summary>
		/// Clears the filters by editing the layout XML. The text is kept from the first '&lt;' up
		/// to the MRUFilters property, or up to ActiveFilterString when MRUFilters is absent. An
		/// empty ActiveFilterString property is added, then everything from the
		/// GroupSummarySortInfoState property onward, so what lay between is dropped. If the needed
		/// markers are missing, IndexOf returns -1 and Substring throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void EraseFilters(long formHandle)
		{
			MemoryStream stream = new MemoryStream();
			ColumnView view = (ColumnView)GetFormByHandle(formHandle).Grid.MainView;
			int mjbegin, mjend;
			string str, xml;

			view.SaveLayoutToStream(stream);

			// Load the file into a string
			xml = new System.Text.ASCIIEncoding().GetString(stream.ToArray());

			mjbegin = xml.IndexOf("<");
			mjend = xml.IndexOf("<property name=\"MRUFilters\"");
			if (mjend == -1)
				mjend = xml.IndexOf("<property name=\"ActiveFilterString\"");
			int nextend = xml.IndexOf("<property name=\"GroupSummarySortInfoState\"");

			str = xml.Substring(mjbegin, mjend-mjbegin);
			str = str + "<property name=\"ActiveFilterString\"/>";
			str = str + xml.Substring(nextend);

			// Load in Memory the file
			stream = new MemoryStream(Encoding.ASCII.GetBytes(str));

			// Edit Layout
			view.RestoreLayoutFromStream(stream);
		}
		#endregion
		#region Graph Handlers
		/// <summary>
		/// Only makes sure the provider's graph list table exists.
		/// </summary>
		public void LoadGraphList()
		{
			string err;
			dataProvider.CheckCreateGraphListTable(out err);
		}
		/// <summary>
		/// Returns the XML the provider gives for the description; its error text is dropped.
		/// </summary>
		public string GetGraphXML(string description)
		{
			string err, xml;
			dataProvider.getGraphXml(description, out xml, out err);
			return xml;
		}
		/// <summary>
		/// SaveGraph, UpdateGraph and DeleteGraph all call the provider's UpdateGraph: saving
		/// passes true, updating passes false, and deleting passes empty XML with false.
		/// </summary>
		public void SaveGraph(string description, string xml)
		{
			string err;
			dataProvider.UpdateGraph(description, xml, true, out err);
		}
		public void UpdateGraph(string description, string xml)
		{
			string err;
			dataProvider.UpdateGraph(description, xml, false, out err);
		}
		public void DeleteGraph(string description)
		{
			string err;
			dataProvider.UpdateGraph(description, "", false, out err);
		}
		public void RenameGraph(string newName, string oldName)
		{
			string err;
			dataProvider.RenameGraph(newName, oldName, out err);
		}
		public List<string> GetGraphDescriptionList()
		{
			string err;
			return dataProvider.LoadGraphDescriptionList(out err);
		}
		#endregion
		#region Accessory
		public bool GetVersionString(out string assemblyName, out string version, out string frameworkVersion)
		{
			assemblyName = null;
			version = null;
			frameworkVersion = null;
			try
			{
				System.Reflection.Assembly	assembly = System.Reflection.Assembly.GetExecutingAssembly();
				var ass = assembly.GetName();
				assemblyName = ass.Name;
				string[] verStr = ass.Version.ToString().Split('.');
				if(verStr.Length >= 1) { version = verStr[0]; }
				if(verStr.Length >= 2) { version += "." + verStr[1]; }
				if(verStr.Length >= 3) { version += "." + verStr[2].PadLeft(4, '0'); }
				if(verStr.Length >= 4) { version += "." + verStr[3].PadLeft(4, '0'); }
				frameworkVersion = assembly.ImageRuntimeVersion;
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Expands every group and then collapses the deepest level, so only group rows stay open.
		/// The loop keeps the last grouped column. For example, with grouping by Country then City,
		/// the City group rows are collapsed and the Country groups show them. With no grouping the
		/// method returns after expanding everything. The cast requires a GridView main view.
		/// </summary>
		public void ExpandOnlyGroups(long formHandle)
		{
			GridView view = (GridView)GetFormByHandle(formHandle).Grid.MainView;
			GridColumn firstcolumn = null;
			string matchname;

			// Expand all groups (also the last level data)
			view.ExpandAllGroups();

			// Find column
			foreach (GridColumn column in view.GroupedColumns)
				firstcolumn = column;

			if (firstcolumn == null)
				return;

			matchname = firstcolumn.Caption;

			// Selecting all rows gives a list of row handles to test; the selection is cleared
			// again at the end.
			view.SelectAll();
			foreach (int r in view.GetSelectedRows())
			{
				// A row is collapsed when its group text contains the caption of the last grouped
				// column, the caption shown by that level's group rows.
				if (view.GetGroupRowDisplayText(r).Contains(matchname))
				{
					view.CollapseGroupRow(r);
				}
			}
			view.ClearSelection();
		}
		#endregion
  }
}
