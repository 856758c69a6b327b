using System;
using System.Windows.Forms;

namespace ZenneVan
{
    public partial class GraphHelper : Form
    {
        private System.ComponentModel.IContainer components = null;
		private ToolStrip MenuBar;
		private ToolStripButton WizardButton;
        private Panel MainContainer;
        private ToolStripButton PrintPreview;
        private ToolStripComboBox ComboBoxDescriptionList;
        private ToolStripButton DeleteGraphButton;
        private ToolStripButton NewButton;
        private ToolStripButton EditButton;
        private ToolStripTextBox NewGraphNameText;
        private ToolStripButton SaveButton;
        private ToolStripButton CancelButtonToolStrip;
        private ToolStripButton EditFromThisButton;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.MenuBar = new System.Windows.Forms.ToolStrip();
            this.NewButton = new System.Windows.Forms.ToolStripButton();
            this.PrintPreview = new System.Windows.Forms.ToolStripButton();
            this.EditFromThisButton = new System.Windows.Forms.ToolStripButton();
            this.EditButton = new System.Windows.Forms.ToolStripButton();
            this.DeleteGraphButton = new System.Windows.Forms.ToolStripButton();
            this.ComboBoxDescriptionList = new System.Windows.Forms.ToolStripComboBox();
            this.CancelButtonToolStrip = new System.Windows.Forms.ToolStripButton();
            this.WizardButton = new System.Windows.Forms.ToolStripButton();
            this.SaveButton = new System.Windows.Forms.ToolStripButton();
            this.NewGraphNameText = new System.Windows.Forms.ToolStripTextBox();
            this.MainContainer = new System.Windows.Forms.Panel();
            this.MenuBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // MenuBar
            // 
            this.MenuBar.BackColor = System.Drawing.SystemColors.Window;
            this.MenuBar.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.MenuBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.NewButton,
            this.PrintPreview,
            this.EditFromThisButton,
            this.EditButton,
            this.DeleteGraphButton,
            this.ComboBoxDescriptionList,
            this.CancelButtonToolStrip,
            this.WizardButton,
            this.SaveButton,
            this.NewGraphNameText});
            this.MenuBar.Location = new System.Drawing.Point(0, 0);
            this.MenuBar.Name = "MenuBar";
            this.MenuBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.MenuBar.Size = new System.Drawing.Size(801, 45);
            this.MenuBar.TabIndex = 1;
            this.MenuBar.Text = "toolStrip1";
            // 
            // NewButton
            // 
            this.NewButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.NewButton.Image = global::ZenneVan.Properties.Resources.new_document;
            this.NewButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.NewButton.Name = "NewButton";
            this.NewButton.Size = new System.Drawing.Size(36, 42);
            this.NewButton.Text = "Crea nuovo grafico";
            this.NewButton.Click += new System.EventHandler(this.NewButton_Click);
            // 
            // PrintPreview
            // 
            this.PrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PrintPreview.Image = global::ZenneVan.Properties.Resources.preview1;
            this.PrintPreview.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PrintPreview.Name = "PrintPreview";
            this.PrintPreview.Size = new System.Drawing.Size(36, 42);
            this.PrintPreview.Text = "Anteprima di stampa";
            this.PrintPreview.Visible = false;
            this.PrintPreview.Click += new System.EventHandler(this.PrintPreview_Click);
            // 
            // EditFromThisButton
            // 
            this.EditFromThisButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.EditFromThisButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.EditFromThisButton.Image = global::ZenneVan.Properties.Resources.edit_1_;
            this.EditFromThisButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.EditFromThisButton.Name = "EditFromThisButton";
            this.EditFromThisButton.Size = new System.Drawing.Size(36, 42);
            this.EditFromThisButton.Text = "Crea nuovo da questo grafico";
            this.EditFromThisButton.Visible = false;
            this.EditFromThisButton.Click += new System.EventHandler(this.EditFromThisButton_Click);
            // 
            // EditButton
            // 
            this.EditButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.EditButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.EditButton.Image = global::ZenneVan.Properties.Resources.edit;
            this.EditButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.EditButton.Name = "EditButton";
            this.EditButton.Size = new System.Drawing.Size(36, 42);
            this.EditButton.Text = "Modifica";
            this.EditButton.Visible = false;
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // DeleteGraphButton
            // 
            this.DeleteGraphButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.DeleteGraphButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.DeleteGraphButton.Image = global::ZenneVan.Properties.Resources.trash;
            this.DeleteGraphButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.DeleteGraphButton.Name = "DeleteGraphButton";
            this.DeleteGraphButton.Size = new System.Drawing.Size(36, 42);
            this.DeleteGraphButton.Text = "Cancella grafico";
            this.DeleteGraphButton.Visible = false;
            this.DeleteGraphButton.Click += new System.EventHandler(this.DeleteGraph_Click);
            // 
            // ComboBoxDescriptionList
            // 
            this.ComboBoxDescriptionList.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ComboBoxDescriptionList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBoxDescriptionList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.ComboBoxDescriptionList.MaxDropDownItems = 100;
            this.ComboBoxDescriptionList.MaxLength = 20;
            this.ComboBoxDescriptionList.Name = "ComboBoxDescriptionList";
            this.ComboBoxDescriptionList.Size = new System.Drawing.Size(150, 45);
            this.ComboBoxDescriptionList.ToolTipText = "Descrizione breve del grafico";
            this.ComboBoxDescriptionList.DropDown += new System.EventHandler(this.ComboBoxDescriptionList_DropDown);
            this.ComboBoxDescriptionList.SelectedIndexChanged += new System.EventHandler(this.ComboBoxDescriptionList_SelectedIndexChanged);
            // 
            // CancelButtonToolStrip
            // 
            this.CancelButtonToolStrip.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.CancelButtonToolStrip.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.CancelButtonToolStrip.Image = global::ZenneVan.Properties.Resources.error;
            this.CancelButtonToolStrip.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.CancelButtonToolStrip.Name = "CancelButtonToolStrip";
            this.CancelButtonToolStrip.Size = new System.Drawing.Size(36, 42);
            this.CancelButtonToolStrip.Text = "Annulla";
            this.CancelButtonToolStrip.Visible = false;
            this.CancelButtonToolStrip.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // WizardButton
            // 
            this.WizardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.WizardButton.Image = global::ZenneVan.Properties.Resources.wizard;
            this.WizardButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.WizardButton.Name = "WizardButton";
            this.WizardButton.Size = new System.Drawing.Size(36, 42);
            this.WizardButton.Text = "Wizard";
            this.WizardButton.Visible = false;
            this.WizardButton.Click += new System.EventHandler(this.WizardButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.SaveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.SaveButton.Image = global::ZenneVan.Properties.Resources.save2;
            this.SaveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(36, 42);
            this.SaveButton.Text = "Salva";
            this.SaveButton.Visible = false;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // NewGraphNameText
            // 
            this.NewGraphNameText.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.NewGraphNameText.BackColor = System.Drawing.SystemColors.Window;
            this.NewGraphNameText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.NewGraphNameText.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.NewGraphNameText.Margin = new System.Windows.Forms.Padding(5, 10, 5, 10);
            this.NewGraphNameText.MaxLength = 20;
            this.NewGraphNameText.Name = "NewGraphNameText";
            this.NewGraphNameText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.NewGraphNameText.Size = new System.Drawing.Size(150, 25);
            this.NewGraphNameText.Text = "Descrizione grafico";
            this.NewGraphNameText.TextBoxTextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.NewGraphNameText.Visible = false;
            // 
            // MainContainer
            // 
            this.MainContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainContainer.Location = new System.Drawing.Point(0, 45);
            this.MainContainer.Name = "MainContainer";
            this.MainContainer.Size = new System.Drawing.Size(801, 416);
            this.MainContainer.TabIndex = 2;
            // 
            // GraphHelper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.ClientSize = new System.Drawing.Size(801, 461);
            this.Controls.Add(this.MainContainer);
            this.Controls.Add(this.MenuBar);
            this.Icon = global::ZenneVan.Properties.Resources.IeSIcon;
            this.Name = "GraphHelper";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Visualizzazione Grafico";
            this.Load += new System.EventHandler(this.GraphHelper_Load);
            this.MenuBar.ResumeLayout(false);
            this.MenuBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
