/*
 * Hosts one DevExpress GridControl that fills the control and resizes with it, and hands out views
 * that are already configured for that grid. CreateBandedView and CreateCardView each build a new
 * view and register it in the grid's view collection; which view is shown is left to the caller,
 * who reaches the grid through the Grid property.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.Data;
using System.Runtime.InteropServices;

namespace ZenneVan
{
	[ComVisible(false)]
	public class MDBForm : DevExpress.XtraEditors.XtraUserControl
    {
		private DevExpress.XtraGrid.GridControl m_GridControl;
		private Container components;
		public MDBForm()
        {
			m_GridControl = new DevExpress.XtraGrid.GridControl();
			// BeginInit and SuspendLayout are paired with EndInit and ResumeLayout at the end, so
			// the grid and this control apply all of the settings below in one pass rather than
			// after each assignment.
			m_GridControl.BeginInit();
            SuspendLayout();

			m_GridControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			m_GridControl.UseEmbeddedNavigator = true;
			m_GridControl.EmbeddedNavigator.Name = "";
			m_GridControl.Location = new System.Drawing.Point(0, 0);
			m_GridControl.Name = "m_GridControl";
			// The grid starts at the control's current client size; the anchors on all four sides
			// keep it that size when the control is resized.
			m_GridControl.Size = ClientSize;
			m_GridControl.TabIndex = 1;
			m_GridControl.UseEmbeddedNavigator = true;
			Controls.Add(m_GridControl);
			this.Name = "MDBForm";
			this.Text = "MDBForm";

			m_GridControl.EndInit();
            ResumeLayout(false);
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Only the components container is disposed here; the grid is a child in Controls
				// and is disposed together with the control.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		internal BandedGridView CreateBandedView()
		{
			BandedGridView bandedView = new BandedGridView();
			// The view is added to the grid's ViewCollection before it is configured, so it
			// belongs to this grid, but it does not become the MainView.
			m_GridControl.ViewCollection.Add(bandedView);
			// With ColumnAutoWidth turned off, columns keep their own widths and the view scrolls
			// horizontally instead of squeezing every column into the visible width.
			bandedView.OptionsView.ColumnAutoWidth = false;
			bandedView.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
			bandedView.OptionsView.ShowFooter = true;
			bandedView.OptionsView.ShowAutoFilterRow = true;
			bandedView.OptionsFilter.UseNewCustomFilterDialog = true;
			bandedView.OptionsSelection.MultiSelect = true;
			bandedView.OptionsSelection.InvertSelection = true;
			bandedView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;

			return bandedView;
		}

		internal DevExpress.XtraGrid.Views.Card.CardView CreateCardView()
		{
			DevExpress.XtraGrid.Views.Card.CardView cardView = new CardView();
			m_GridControl.ViewCollection.Add(cardView);
			cardView.VertScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Auto;
			cardView.OptionsView.ShowCardCaption = true;
			cardView.OptionsView.ShowEmptyFields = true;
			cardView.OptionsView.ShowFieldHints = true;
			cardView.OptionsView.ShowLines = true;
			cardView.OptionsView.ShowQuickCustomizeButton = true;
			cardView.OptionsFilter.UseNewCustomFilterDialog = true;
			cardView.OptionsSelection.MultiSelect = true;

			return cardView;
		}

		public DevExpress.XtraGrid.GridControl Grid
        {
			get
            {
				return m_GridControl;
			}
		}

	}
}
