/*
 * Manages charts that are stored as XML layouts, which Manager looks up by short description. The
 * user picks a description in the combo box to load its layout into the chart control and bind it
 * to mainDataTable, or creates, edits, copies and deletes layouts. The toolbar has two states:
 * ResetVisualization sets browse mode, and the New, Edit and EditFromThis handlers set edit mode.
 * In edit mode, SaveButton.Text ("Salva" or "Aggiorna") decides whether saving creates or updates
 * a chart. descriptionList is the same list bound to the combo box, so its indices match the
 * combo's SelectedIndex.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Designer;

namespace ZenneVan;

public partial class GraphHelper : Form
{
    /// <summary>
    /// Data the chart draws from, supplied through setDataTable; it stays null until then, and
    /// reset and load bind whatever it holds.
    /// </summary>
    private System.Data.DataTable mainDataTable;
    private Manager manager;
    /// <summary>
    /// Sorted descriptions from Manager; it is replaced on every refresh and rebound as the combo's
    /// DataSource.
    /// </summary>
    private List<String> descriptionList;
    
    public ChartControl mainChartControl { get; set; }

    public GraphHelper(Manager manager)
    {
        InitializeComponent();

        // The chart is added to the form here and moved into MainContainer on Load, where adding
        // it to the panel takes it out of the form's own controls.
        this.mainChartControl = new ChartControl();
        this.mainChartControl.Dock = DockStyle.Fill;
        Controls.Add(mainChartControl);

        this.descriptionList = new List<String>();
        this.manager = manager;
        // The graph list is loaded before the descriptions are read from the manager.
        this.manager.LoadGraphList();
        this.UpdateDescriptionList();
        ComboBoxDescriptionList.ComboBox.DataSource = this.descriptionList;
        this.ResetVisualization();
        // Binding a non-empty list selects its first item, so the selection is cleared to open
        // with no chart chosen.
        ComboBoxDescriptionList.SelectedIndex = -1;
    }

    /// <summary>
    /// Puts the toolbar in browse mode and empties the chart: series are cleared while the data
    /// source is detached, then the current table is bound again.
    /// </summary>
    private void ResetVisualization()
    {
        NewButton.Visible = true;
        ComboBoxDescriptionList.Visible = true;
        EditButton.Visible = false;
        EditFromThisButton.Visible = false;
        DeleteGraphButton.Visible = false;
        PrintPreview.Visible = false;
        WizardButton.Visible = false;
        NewGraphNameText.Visible = false;
        SaveButton.Visible = false;
        CancelButtonToolStrip.Visible = false;

        this.mainChartControl.DataSource = null;
        this.mainChartControl.Series.Clear();
        this.mainChartControl.RefreshData();
        this.mainChartControl.DataSource = this.mainDataTable;
    }

    /// <summary>
    /// Later resets and loads bind this same table again, so a table set here survives switching
    /// between charts.
    /// </summary>
    public void setDataTable(DataTable dataTable)
    {
        this.mainDataTable = dataTable;
        this.mainChartControl.DataSource = this.mainDataTable;
    }
    
    /// <summary>
    /// Opens the chart designer modally on the live chart, so its edits land in mainChartControl
    /// and are kept only if Save is pressed afterwards.
    /// </summary>
    private void WizardButton_Click(object sender, System.EventArgs e)
    {
        ChartDesigner designer = new ChartDesigner((mainChartControl))
        {
            Caption = "Creazione Grafici", EnableLargeDataSetWarning = true
        };
        designer.ShowDialog();
    }

    private void GraphHelper_Load(object sender, EventArgs e)
    {
        MainContainer.Controls.Add(this.mainChartControl);
    }

    private void PrintPreview_Click(object sender, System.EventArgs e)
    {
        this.mainChartControl.ShowRibbonPrintPreview();
    }

    /// <summary>
    /// Loads the selected chart's layout; an empty XML string from the manager leaves the chart as
    /// it is.
    /// </summary>
    private void LoadSeries()
    {
        if (ComboBoxDescriptionList.ComboBox.SelectedIndex == -1)
        {
            return;
        }

        String serieXml;

        String selectedDescription = ComboBoxDescriptionList.ComboBox.Text;
        serieXml = this.manager.GetGraphXML(selectedDescription);

        if (serieXml.Length == 0)
        {
            return;
        }

        // The layout string is re-encoded as UTF-8 bytes for LoadFromStream, and the table is
        // bound again afterwards so the restored series draw from the current data.
        MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(serieXml));
        this.mainChartControl.LoadFromStream(stream);
        this.mainChartControl.DataSource = this.mainDataTable;
        this.mainChartControl.RefreshData();
    }

    /// <summary>
    /// Serializes the current chart and stores it under shortDescription, as an update when
    /// isUpdating is true and as a new entry otherwise, then returns to browse mode with the saved
    /// chart selected.
    /// </summary>
    private void SaveSeries(String shortDescription, Boolean isUpdating)
    {
        MemoryStream stream = new MemoryStream();
        this.mainChartControl.SaveToStream(stream);

        // ToArray gives the written data only, so no trailing zero characters are stored.
        String xmlSerie = System.Text.Encoding.UTF8.GetString(stream.ToArray());
        // Drops anything before the first '<', such as a byte order mark decoded as text, so only
        // the XML is stored.
        xmlSerie = xmlSerie.Substring(xmlSerie.IndexOf('<'));

        if (shortDescription.Length == 0)
        {
            return;
        }

        if (isUpdating)
        {
            if (MessageBox.Show("Sei sicuro di voler apportare le modifiche al grafico corrente?", "Aggiornamento grafico", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }

            // In update mode ("Aggiorna") the combo box still shows the name the graph was loaded
            // under, so a changed text box value means a rename before the update; an overwrite
            // from "Salva" updates the chart of that name as it is.
            if (SaveButton.Text != "Salva" && shortDescription != ComboBoxDescriptionList.Text)
            {
                this.manager.RenameGraph(shortDescription, ComboBoxDescriptionList.Text);
            }

            this.manager.UpdateGraph(shortDescription, xmlSerie);
        }
        else
        {
            this.manager.SaveGraph(shortDescription, xmlSerie);
        }

        // The list is rebuilt after the reset and before reselecting, because rebinding replaces
        // the combo's items; selecting, for example, index 2 then fires SelectedIndexChanged,
        // which reloads the stored chart.
        this.ResetVisualization();
        this.UpdateDescriptionList();

        if (this.descriptionList.Contains(shortDescription))
        {
            ComboBoxDescriptionList.SelectedIndex = this.descriptionList.IndexOf(shortDescription);
        }
        else
        {
            ComboBoxDescriptionList.SelectedIndex = -1;
        }

        if (isUpdating)
        {
            MessageBox.Show("Aggiornamento completato!");
        }
        else
        {
            MessageBox.Show("Salvataggio completato!");
        }
    }

    /// <summary>
    /// The list is re-read from the manager each time the drop-down opens, and any error is shown
    /// in a message box instead of closing the form.
    /// </summary>
    private void ComboBoxDescriptionList_DropDown(object sender, EventArgs e)
    {
        try
        {
            this.UpdateDescriptionList();
        }
        catch (System.Exception exc)
        {
            MessageBox.Show(exc.Message);
        }
    }

    private void UpdateDescriptionList()
    {
        this.descriptionList = this.manager.GetGraphDescriptionList();
        // List.Sort uses the default string comparer, and the same sorted list is bound, so
        // IndexOf in SaveSeries gives the combo index.
        this.descriptionList.Sort();

        ComboBoxDescriptionList.ComboBox.DataSource = this.descriptionList;
    }

    /// <summary>
    /// Works only with a selected chart and asks for confirmation, then clears the chart and the
    /// selection after deleting.
    /// </summary>
    private void DeleteGraph_Click(object sender, EventArgs e)
    {
        if (ComboBoxDescriptionList.ComboBox.SelectedIndex == -1)
        {
            return;
        }

        String descriptionToDelete = ComboBoxDescriptionList.ComboBox.Text;
        if (MessageBox.Show("Sei sicuro di volere eliminare il grafico con descrizione '" + descriptionToDelete + "'?", "Eliminazione grafico",
            MessageBoxButtons.YesNo) == DialogResult.No)
        {
            return;
        }
        this.manager.DeleteGraph(descriptionToDelete);

        this.UpdateDescriptionList();
        this.ResetVisualization();

        ComboBoxDescriptionList.SelectedIndex = -1;
        MessageBox.Show("Cancellazione completata!");
    }

    private void ComboBoxDescriptionList_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A selection of -1, set by reset, cancel or delete, loads nothing.
        if (ComboBoxDescriptionList.SelectedIndex == -1)
        {
            return;
        }

        this.LoadSeries();
        PrintPreview.Visible = true;
        EditButton.Visible = true;
        EditFromThisButton.Visible = true;
        DeleteGraphButton.Visible = true;
    }

    /// <summary>
    /// Starts a new chart from an empty layout; "Salva" marks the create mode that SaveButton_Click
    /// checks.
    /// </summary>
    private void NewButton_Click(object sender, EventArgs e)
    {
        this.ResetVisualization();

        NewButton.Visible = false;
        ComboBoxDescriptionList.Visible = false;
        EditButton.Visible = false;
        EditFromThisButton.Visible = false;
        DeleteGraphButton.Visible = false;
        PrintPreview.Visible = false;

        WizardButton.Visible = true;
        NewGraphNameText.Visible = true;
        NewGraphNameText.Enabled = true;
        NewGraphNameText.Text = "Nuovo grafico";
        SaveButton.Visible = true;
        SaveButton.Text = "Salva";
        CancelButtonToolStrip.Visible = true;
    }

    private void SaveButton_Click(object sender, EventArgs e)
    {
        String graphDescription = NewGraphNameText.Text;

        if (graphDescription.Length == 0)
        {
            return;
        }

        // Contains is an exact, case-sensitive match, so an existing name leads to an overwrite
        // prompt, and answering Yes updates it through SaveSeries, which asks its own confirmation
        // as well.
        if (SaveButton.Text == "Salva")
        {
            if (this.descriptionList.Contains(graphDescription))
            {
                DialogResult overwriteQuestion = MessageBox.Show("Grafico con questa descrizione '" + graphDescription + "' già esistente! \nVuoi sovrascriverlo?", "Attenzione", MessageBoxButtons.YesNo);

                if (overwriteQuestion == DialogResult.No)
                {
                    return;
                }
                else if (overwriteQuestion == DialogResult.Yes)
                {
                    this.SaveSeries(graphDescription, true);
                    return;
                }

            }
            this.SaveSeries(graphDescription, false);
        }
        else
        {
            this.SaveSeries(graphDescription, true);
        }
    }

    /// <summary>
    /// Discards unsaved changes: the chart is emptied and no description stays selected.
    /// </summary>
    private void CancelButton_Click(object sender, EventArgs e)
    {
        this.ResetVisualization();

        ComboBoxDescriptionList.SelectedIndex = -1;
    }

    /// <summary>
    /// Edits the loaded chart under the "Aggiorna" mode, where a changed name is passed to
    /// RenameGraph before the update.
    /// </summary>
    private void EditButton_Click(object sender, EventArgs e)
    {
        NewButton.Visible = false;
        ComboBoxDescriptionList.Visible = false;
        EditButton.Visible = false;
        EditFromThisButton.Visible = false;
        DeleteGraphButton.Visible = false;
        PrintPreview.Visible = false;

        WizardButton.Visible = true;
        NewGraphNameText.Visible = true;
        NewGraphNameText.Enabled = true;
        NewGraphNameText.Text = ComboBoxDescriptionList.Text;
        SaveButton.Visible = true;
        SaveButton.Text = "Aggiorna";
        CancelButtonToolStrip.Visible = true;
    }

    /// <summary>
    /// Keeps the loaded chart but uses the "Salva" mode, so a new name stores a copy and the same
    /// name asks to overwrite.
    /// </summary>
    private void EditFromThisButton_Click(object sender, EventArgs e)
    {
        NewButton.Visible = false;
        ComboBoxDescriptionList.Visible = false;
        EditButton.Visible = false;
        EditFromThisButton.Visible = false;
        DeleteGraphButton.Visible = false;
        PrintPreview.Visible = false;

        WizardButton.Visible = true;
        NewGraphNameText.Visible = true;
        NewGraphNameText.Enabled = true;
        NewGraphNameText.Text = ComboBoxDescriptionList.Text;
        SaveButton.Visible = true;
        SaveButton.Text = "Salva";
        CancelButtonToolStrip.Visible = true;
    }
}
