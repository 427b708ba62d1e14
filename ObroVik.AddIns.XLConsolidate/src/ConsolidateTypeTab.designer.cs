using ObroVik.AddIns.Common;
using ObroVik.AddIns.Common.Windows;
using ObroVik.AddIns.Templates.CustomControls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.AddIns.XLConsolidate
{
    partial class ConsolidateTypeTab
    {
        private System.ComponentModel.IContainer components = null;
        private ObroVik.AddIns.Templates.CustomControls.InfoTip pictureEdit5;
        private ObroVik.AddIns.Templates.CustomControls.InfoTip pictureEdit4;
        private ObroVik.AddIns.Templates.CustomControls.InfoTip pictureEdit3;
        private ObroVik.AddIns.Templates.CustomControls.InfoTip pictureEdit2;
        private ObroVik.AddIns.Templates.CustomControls.InfoTip pictureEdit1;
        private DevExpress.XtraEditors.CheckEdit rbModeCopySheetsToOneBook;
        private DevExpress.XtraEditors.CheckEdit rbModeCopyAndGroupSameNameSheet;
        private DevExpress.XtraEditors.CheckEdit rbModeCopyToOneSheetPerBook;
        private DevExpress.XtraEditors.CheckEdit rbModeCopyToOneSheet;
        private DevExpress.XtraEditors.CheckEdit rbModeConsolidateToOneSheet;
        private DevExpress.XtraEditors.LabelControl ModePageSelectModeRadiobuttonsCaption;
        private ObroVik.AddIns.Templates.CustomControls.WizardStepControl headerToolTip;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsolidateTypeTab));
            DevExpress.Utils.SuperToolTip superToolTip1 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipItem toolTipItem1 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip2 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipItem toolTipItem2 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip3 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipItem toolTipItem3 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip4 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipItem toolTipItem4 = new DevExpress.Utils.ToolTipItem();
            DevExpress.Utils.SuperToolTip superToolTip5 = new DevExpress.Utils.SuperToolTip();
            DevExpress.Utils.ToolTipItem toolTipItem5 = new DevExpress.Utils.ToolTipItem();
            this.pictureEdit5 = new InfoTip();
            this.rbModeCopySheetsToOneBook = new DevExpress.XtraEditors.CheckEdit();
            this.pictureEdit4 = new InfoTip();
            this.rbModeCopyAndGroupSameNameSheet = new DevExpress.XtraEditors.CheckEdit();
            this.pictureEdit3 = new InfoTip();
            this.rbModeCopyToOneSheetPerBook = new DevExpress.XtraEditors.CheckEdit();
            this.pictureEdit2 = new InfoTip();
            this.rbModeCopyToOneSheet = new DevExpress.XtraEditors.CheckEdit();
            this.pictureEdit1 = new InfoTip();
            this.rbModeConsolidateToOneSheet = new DevExpress.XtraEditors.CheckEdit();
            this.ModePageSelectModeRadiobuttonsCaption = new DevExpress.XtraEditors.LabelControl();
            this.headerToolTip = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit5.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopySheetsToOneBook.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit4.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopyAndGroupSameNameSheet.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopyToOneSheetPerBook.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopyToOneSheet.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeConsolidateToOneSheet.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerToolTip)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureEdit5
            // 
            this.pictureEdit5.BindControl = this.rbModeCopySheetsToOneBook;
            this.pictureEdit5.EditValue = resources.GetObject("pictureEdit5.EditValue");
            this.pictureEdit5.Location = new System.Drawing.Point(348, 261);
            this.pictureEdit5.Name = "pictureEdit5";
            this.pictureEdit5.Properties.AllowFocused = false;
            this.pictureEdit5.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit5.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit5.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit5.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.pictureEdit5.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pictureEdit5.Properties.ReadOnly = true;
            this.pictureEdit5.Properties.ShowMenu = false;
            this.pictureEdit5.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit5.Size = new System.Drawing.Size(16, 16);
            toolTipItem1.Appearance.Image = AddinImages.Consolidate5_copy_sheets;
            toolTipItem1.Appearance.Options.UseImage = true;
            toolTipItem1.Image = AddinImages.Consolidate5_copy_sheets;
            superToolTip1.Items.Add(toolTipItem1);
            this.pictureEdit5.SuperTip = superToolTip1;
            this.pictureEdit5.SuperTipImage = AddinImages.Consolidate5_copy_sheets;
            this.pictureEdit5.TabIndex = 1;
            this.pictureEdit5.TipStyle = ObroVik.AddIns.Templates.CustomControls.InfoTipStyle.SuperTip;
            // 
            // rbModeCopySheetsToOneBook
            // 
            this.rbModeCopySheetsToOneBook.Location = new System.Drawing.Point(77, 259);
            this.rbModeCopySheetsToOneBook.Name = "rbModeCopySheetsToOneBook";
            this.rbModeCopySheetsToOneBook.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.rbModeCopySheetsToOneBook.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbModeCopySheetsToOneBook.Properties.Appearance.Options.UseFont = true;
            this.rbModeCopySheetsToOneBook.Properties.Appearance.Options.UseTextOptions = true;
            this.rbModeCopySheetsToOneBook.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.rbModeCopySheetsToOneBook.Properties.AutoWidth = true;
            this.rbModeCopySheetsToOneBook.Properties.Caption = "Copy the selected worksheets to one workbook";
            this.rbModeCopySheetsToOneBook.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio05;
            this.rbModeCopySheetsToOneBook.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbModeCopySheetsToOneBook.Properties.RadioGroupIndex = 202;
            this.rbModeCopySheetsToOneBook.Size = new System.Drawing.Size(271, 19);
            this.rbModeCopySheetsToOneBook.TabIndex = 6;
            this.rbModeCopySheetsToOneBook.TabStop = false;
            this.rbModeCopySheetsToOneBook.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // pictureEdit4
            // 
            this.pictureEdit4.BindControl = this.rbModeCopyAndGroupSameNameSheet;
            this.pictureEdit4.EditValue = resources.GetObject("pictureEdit4.EditValue");
            this.pictureEdit4.Location = new System.Drawing.Point(468, 231);
            this.pictureEdit4.Name = "pictureEdit4";
            this.pictureEdit4.Properties.AllowFocused = false;
            this.pictureEdit4.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit4.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit4.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit4.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.pictureEdit4.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pictureEdit4.Properties.ReadOnly = true;
            this.pictureEdit4.Properties.ShowMenu = false;
            this.pictureEdit4.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit4.Size = new System.Drawing.Size(16, 16);
            toolTipItem2.Appearance.Image = AddinImages.Consolidate4_same_name;
            toolTipItem2.Appearance.Options.UseImage = true;
            toolTipItem2.Image = AddinImages.Consolidate4_same_name;
            superToolTip2.Items.Add(toolTipItem2);
            this.pictureEdit4.SuperTip = superToolTip2;
            this.pictureEdit4.SuperTipImage = AddinImages.Consolidate4_same_name;
            this.pictureEdit4.TabIndex = 1;
            this.pictureEdit4.TipStyle = ObroVik.AddIns.Templates.CustomControls.InfoTipStyle.SuperTip;
            // 
            // rbModeCopyAndGroupSameNameSheet
            // 
            this.rbModeCopyAndGroupSameNameSheet.Location = new System.Drawing.Point(77, 229);
            this.rbModeCopyAndGroupSameNameSheet.Name = "rbModeCopyAndGroupSameNameSheet";
            this.rbModeCopyAndGroupSameNameSheet.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.rbModeCopyAndGroupSameNameSheet.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbModeCopyAndGroupSameNameSheet.Properties.Appearance.Options.UseFont = true;
            this.rbModeCopyAndGroupSameNameSheet.Properties.Appearance.Options.UseTextOptions = true;
            this.rbModeCopyAndGroupSameNameSheet.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.rbModeCopyAndGroupSameNameSheet.Properties.AutoWidth = true;
            this.rbModeCopyAndGroupSameNameSheet.Properties.Caption = "Copy data from selected worksheets with the same name to one sheet";
            this.rbModeCopyAndGroupSameNameSheet.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio05;
            this.rbModeCopyAndGroupSameNameSheet.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbModeCopyAndGroupSameNameSheet.Properties.RadioGroupIndex = 202;
            this.rbModeCopyAndGroupSameNameSheet.Size = new System.Drawing.Size(391, 19);
            this.rbModeCopyAndGroupSameNameSheet.TabIndex = 5;
            this.rbModeCopyAndGroupSameNameSheet.TabStop = false;
            this.rbModeCopyAndGroupSameNameSheet.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // pictureEdit3
            // 
            this.pictureEdit3.BindControl = this.rbModeCopyToOneSheetPerBook;
            this.pictureEdit3.EditValue = resources.GetObject("pictureEdit3.EditValue");
            this.pictureEdit3.Location = new System.Drawing.Point(493, 186);
            this.pictureEdit3.Name = "pictureEdit3";
            this.pictureEdit3.Properties.AllowFocused = false;
            this.pictureEdit3.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit3.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit3.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit3.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.pictureEdit3.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pictureEdit3.Properties.ReadOnly = true;
            this.pictureEdit3.Properties.ShowMenu = false;
            this.pictureEdit3.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit3.Size = new System.Drawing.Size(16, 16);
            toolTipItem3.Appearance.Image = AddinImages.Consolidate3_book_to_sheet;
            toolTipItem3.Appearance.Options.UseImage = true;
            toolTipItem3.Image = AddinImages.Consolidate3_book_to_sheet;
            superToolTip3.Items.Add(toolTipItem3);
            this.pictureEdit3.SuperTip = superToolTip3;
            this.pictureEdit3.SuperTipImage = AddinImages.Consolidate3_book_to_sheet;
            this.pictureEdit3.TabIndex = 1;
            this.pictureEdit3.TipStyle = ObroVik.AddIns.Templates.CustomControls.InfoTipStyle.SuperTip;
            // 
            // rbModeCopyToOneSheetPerBook
            // 
            this.rbModeCopyToOneSheetPerBook.Location = new System.Drawing.Point(77, 184);
            this.rbModeCopyToOneSheetPerBook.Name = "rbModeCopyToOneSheetPerBook";
            this.rbModeCopyToOneSheetPerBook.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.rbModeCopyToOneSheetPerBook.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbModeCopyToOneSheetPerBook.Properties.Appearance.Options.UseFont = true;
            this.rbModeCopyToOneSheetPerBook.Properties.Appearance.Options.UseTextOptions = true;
            this.rbModeCopyToOneSheetPerBook.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.rbModeCopyToOneSheetPerBook.Properties.AutoWidth = true;
            this.rbModeCopyToOneSheetPerBook.Properties.Caption = "Copy sheets in each workbook to one sheet. Place the resulting worksheets<br>to one" +
    " workbook.";
            this.rbModeCopyToOneSheetPerBook.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio05;
            this.rbModeCopyToOneSheetPerBook.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbModeCopyToOneSheetPerBook.Properties.RadioGroupIndex = 202;
            this.rbModeCopyToOneSheetPerBook.Size = new System.Drawing.Size(416, 34);
            this.rbModeCopyToOneSheetPerBook.TabIndex = 4;
            this.rbModeCopyToOneSheetPerBook.TabStop = false;
            this.rbModeCopyToOneSheetPerBook.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // pictureEdit2
            // 
            this.pictureEdit2.BindControl = this.rbModeCopyToOneSheet;
            this.pictureEdit2.EditValue = resources.GetObject("pictureEdit2.EditValue");
            this.pictureEdit2.Location = new System.Drawing.Point(380, 156);
            this.pictureEdit2.Name = "pictureEdit2";
            this.pictureEdit2.Properties.AllowFocused = false;
            this.pictureEdit2.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit2.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit2.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.pictureEdit2.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pictureEdit2.Properties.ReadOnly = true;
            this.pictureEdit2.Properties.ShowMenu = false;
            this.pictureEdit2.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit2.Size = new System.Drawing.Size(16, 16);
            toolTipItem4.Appearance.Image = AddinImages.Consolidate2_copy_data;
            toolTipItem4.Appearance.Options.UseImage = true;
            toolTipItem4.Image = AddinImages.Consolidate2_copy_data;
            superToolTip4.Items.Add(toolTipItem4);
            this.pictureEdit2.SuperTip = superToolTip4;
            this.pictureEdit2.SuperTipImage = AddinImages.Consolidate2_copy_data;
            this.pictureEdit2.TabIndex = 1;
            this.pictureEdit2.TipStyle = ObroVik.AddIns.Templates.CustomControls.InfoTipStyle.SuperTip;
            // 
            // rbModeCopyToOneSheet
            // 
            this.rbModeCopyToOneSheet.Location = new System.Drawing.Point(77, 154);
            this.rbModeCopyToOneSheet.Name = "rbModeCopyToOneSheet";
            this.rbModeCopyToOneSheet.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.rbModeCopyToOneSheet.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbModeCopyToOneSheet.Properties.Appearance.Options.UseFont = true;
            this.rbModeCopyToOneSheet.Properties.Appearance.Options.UseTextOptions = true;
            this.rbModeCopyToOneSheet.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.rbModeCopyToOneSheet.Properties.AutoWidth = true;
            this.rbModeCopyToOneSheet.Properties.Caption = "Copy data from the selected ranges to one worksheet";
            this.rbModeCopyToOneSheet.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio05;
            this.rbModeCopyToOneSheet.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbModeCopyToOneSheet.Properties.RadioGroupIndex = 202;
            this.rbModeCopyToOneSheet.Size = new System.Drawing.Size(303, 19);
            this.rbModeCopyToOneSheet.TabIndex = 3;
            this.rbModeCopyToOneSheet.TabStop = false;
            this.rbModeCopyToOneSheet.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.BindControl = this.rbModeConsolidateToOneSheet;
            this.pictureEdit1.EditValue = resources.GetObject("pictureEdit1.EditValue");
            this.pictureEdit1.Location = new System.Drawing.Point(411, 126);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.pictureEdit1.Properties.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.Appearance.Options.UseForeColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.pictureEdit1.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pictureEdit1.Properties.ReadOnly = true;
            this.pictureEdit1.Properties.ShowMenu = false;
            this.pictureEdit1.Properties.ShowZoomSubMenu = DevExpress.Utils.DefaultBoolean.False;
            this.pictureEdit1.Size = new System.Drawing.Size(16, 16);
            toolTipItem5.Appearance.Image = AddinImages.Consolidate1_combine;
            toolTipItem5.Appearance.Options.UseImage = true;
            toolTipItem5.Image = AddinImages.Consolidate1_combine;
            superToolTip5.Items.Add(toolTipItem5);
            this.pictureEdit1.SuperTip = superToolTip5;
            this.pictureEdit1.SuperTipImage = AddinImages.Consolidate1_combine;
            this.pictureEdit1.TabIndex = 1;
            this.pictureEdit1.TipStyle = ObroVik.AddIns.Templates.CustomControls.InfoTipStyle.SuperTip;
            // 
            // rbModeConsolidateToOneSheet
            // 
            this.rbModeConsolidateToOneSheet.EditValue = true;
            this.rbModeConsolidateToOneSheet.Location = new System.Drawing.Point(77, 124);
            this.rbModeConsolidateToOneSheet.Name = "rbModeConsolidateToOneSheet";
            this.rbModeConsolidateToOneSheet.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.rbModeConsolidateToOneSheet.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbModeConsolidateToOneSheet.Properties.Appearance.Options.UseFont = true;
            this.rbModeConsolidateToOneSheet.Properties.Appearance.Options.UseTextOptions = true;
            this.rbModeConsolidateToOneSheet.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.rbModeConsolidateToOneSheet.Properties.AutoWidth = true;
            this.rbModeConsolidateToOneSheet.Properties.Caption = "Combine data from the selected ranges into one worksheet";
            this.rbModeConsolidateToOneSheet.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio05;
            this.rbModeConsolidateToOneSheet.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbModeConsolidateToOneSheet.Properties.RadioGroupIndex = 202;
            this.rbModeConsolidateToOneSheet.Size = new System.Drawing.Size(334, 19);
            this.rbModeConsolidateToOneSheet.TabIndex = 2;
            this.rbModeConsolidateToOneSheet.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // ModePageSelectModeRadiobuttonsCaption
            // 
            this.ModePageSelectModeRadiobuttonsCaption.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ModePageSelectModeRadiobuttonsCaption.Location = new System.Drawing.Point(62, 96);
            this.ModePageSelectModeRadiobuttonsCaption.LookAndFeel.SkinName = "Blue_buttons";
            this.ModePageSelectModeRadiobuttonsCaption.Name = "ModePageSelectModeRadiobuttonsCaption";
            this.ModePageSelectModeRadiobuttonsCaption.Size = new System.Drawing.Size(252, 15);
            this.ModePageSelectModeRadiobuttonsCaption.TabIndex = 1;
            this.ModePageSelectModeRadiobuttonsCaption.Text = "Choose how you want to consolidate your data:";
            // 
            // headerToolTip
            // 
            this.headerToolTip.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.headerToolTip.Appearance.Options.UseForeColor = true;
            this.headerToolTip.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.headerToolTip.CaptionFont = new System.Drawing.Font("Segoe UI", 12F);
            this.headerToolTip.CaptionForeColor = System.Drawing.Color.Black;
            this.headerToolTip.CaptionText = "Select consolidation type";
            this.headerToolTip.CaptionToolTipVisible = false;
            this.headerToolTip.Location = new System.Drawing.Point(18, 17);
            this.headerToolTip.LookAndFeel.SkinName = "Blue_buttons";
            this.headerToolTip.Name = "headerToolTip";
            this.headerToolTip.Size = new System.Drawing.Size(538, 28);
            this.headerToolTip.StepFont = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.headerToolTip.StepText = "";
            this.headerToolTip.TabIndex = 7;
            // 
            // ConsolidateTypeTab
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.headerToolTip);
            this.Controls.Add(this.pictureEdit5);
            this.Controls.Add(this.pictureEdit4);
            this.Controls.Add(this.pictureEdit3);
            this.Controls.Add(this.pictureEdit2);
            this.Controls.Add(this.pictureEdit1);
            this.Controls.Add(this.rbModeCopySheetsToOneBook);
            this.Controls.Add(this.rbModeCopyAndGroupSameNameSheet);
            this.Controls.Add(this.rbModeCopyToOneSheetPerBook);
            this.Controls.Add(this.rbModeCopyToOneSheet);
            this.Controls.Add(this.rbModeConsolidateToOneSheet);
            this.Controls.Add(this.ModePageSelectModeRadiobuttonsCaption);
            this.LookAndFeel.SkinName = "Blue_buttons";
            this.Name = "ConsolidateTypeTab";
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit5.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopySheetsToOneBook.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit4.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopyAndGroupSameNameSheet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopyToOneSheetPerBook.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeCopyToOneSheet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbModeConsolidateToOneSheet.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerToolTip)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
