using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace ObroVik.AddIns.XLConsolidate
{
    public partial class FinishTab
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ObroVik.AddIns.Templates.CustomControls.WizardStepControl wizardStepControl;
        private ObroVik.AddIns.AdxControls.Label labelFinishMessage;
        private ObroVik.AddIns.AdxControls.Label labelRowsCount;
        private ObroVik.AddIns.AdxControls.Label labelRowsCountLabel;
        private System.Windows.Forms.ProgressBar progressBarSearch;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRowsCount = new ObroVik.AddIns.AdxControls.Label();
            this.labelFinishMessage = new ObroVik.AddIns.AdxControls.Label();
            this.labelRowsCountLabel = new ObroVik.AddIns.AdxControls.Label();
            this.progressBarSearch = new System.Windows.Forms.ProgressBar();
            this.wizardStepControl = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
            this.labelSingleRangeAction = new ObroVik.AddIns.AdxControls.Label();
            this.labelSourceWorksheets = new ObroVik.AddIns.AdxControls.Label();
            this.labelCurrentSettings = new ObroVik.AddIns.AdxControls.Label();
            this.SuspendLayout();
            // 
            // lblRowsCount
            // 
            this.labelRowsCount.AutoSize = true;
            this.labelRowsCount.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labelRowsCount.LabelType = ObroVik.AddIns.AdxControls.LabelType.Normal;
            this.labelRowsCount.Location = new System.Drawing.Point(516, 79);
            this.labelRowsCount.Name = "lblRowsCount";
            this.labelRowsCount.Size = new System.Drawing.Size(6, 19);
            this.labelRowsCount.TabIndex = 16;
            this.labelRowsCount.Text = "0";
            this.labelRowsCount.Visible = false;
            // 
            // labelFinishMessage
            // 
            this.labelFinishMessage.AutoSize = true;
            this.labelFinishMessage.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labelFinishMessage.LabelType = ObroVik.AddIns.AdxControls.LabelType.Normal;
            this.labelFinishMessage.Location = new System.Drawing.Point(18, 78);
            this.labelFinishMessage.Name = "lblFinishMessage";
            this.labelFinishMessage.Size = new System.Drawing.Size(184, 19);
            this.labelFinishMessage.TabIndex = 30;
            this.labelFinishMessage.Text = "To stop consolidation, click \"Stop\".";
            // 
            // lblRowsCountLabel
            // 
            this.labelRowsCountLabel.AutoSize = true;
            this.labelRowsCountLabel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labelRowsCountLabel.LabelType = ObroVik.AddIns.AdxControls.LabelType.Normal;
            this.labelRowsCountLabel.Location = new System.Drawing.Point(393, 78);
            this.labelRowsCountLabel.Name = "lblRowsCountLabel";
            this.labelRowsCountLabel.Size = new System.Drawing.Size(120, 19);
            this.labelRowsCountLabel.TabIndex = 15;
            this.labelRowsCountLabel.Text = "Worksheets processed:";
            this.labelRowsCountLabel.Visible = false;
            // 
            // pbSearch
            // 
            this.progressBarSearch.Location = new System.Drawing.Point(18, 108);
            this.progressBarSearch.Name = "pbSearch";
            this.progressBarSearch.Size = new System.Drawing.Size(538, 20);
            this.progressBarSearch.TabIndex = 14;
            // 
            // headerToolTip
            // 
            this.wizardStepControl.CaptionText = "Processing...";
            this.wizardStepControl.CaptionToolTipVisible = false;
            this.wizardStepControl.Location = new System.Drawing.Point(18, 17);
            this.wizardStepControl.Name = "headerToolTip";
            this.wizardStepControl.Size = new System.Drawing.Size(538, 28);
            this.wizardStepControl.StepText = "";
            this.wizardStepControl.TabIndex = 29;
            // 
            // lblSingleRangeAction
            // 
            this.labelSingleRangeAction.AutoSize = true;
            this.labelSingleRangeAction.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labelSingleRangeAction.LabelType = ObroVik.AddIns.AdxControls.LabelType.Normal;
            this.labelSingleRangeAction.Location = new System.Drawing.Point(36, 189);
            this.labelSingleRangeAction.Name = "lblSingleRangeAction";
            this.labelSingleRangeAction.Size = new System.Drawing.Size(125, 49);
            this.labelSingleRangeAction.TabIndex = 0;
            this.labelSingleRangeAction.Text = "Consolidate data to [{0}]\r\n\r\n";
            // 
            // lblSourceWorksheets
            // 
            this.labelSourceWorksheets.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labelSourceWorksheets.LabelType = ObroVik.AddIns.AdxControls.LabelType.Normal;
            this.labelSourceWorksheets.Location = new System.Drawing.Point(36, 207);
            this.labelSourceWorksheets.Name = "lblSourceWorksheets";
            this.labelSourceWorksheets.Size = new System.Drawing.Size(503, 174);
            this.labelSourceWorksheets.TabIndex = 1;
            this.labelSourceWorksheets.Text = null;
            // 
            // gbCurrentSettings
            // 
            this.labelCurrentSettings.AutoSize = true;
            this.labelCurrentSettings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labelCurrentSettings.LabelType = ObroVik.AddIns.AdxControls.LabelType.Normal;
            this.labelCurrentSettings.Location = new System.Drawing.Point(18, 159);
            this.labelCurrentSettings.Name = "gbCurrentSettings";
            this.labelCurrentSettings.Size = new System.Drawing.Size(112, 19);
            this.labelCurrentSettings.TabIndex = 31;
            this.labelCurrentSettings.Text = "Your current settings:";
            // 
            // FinishTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelCurrentSettings);
            this.Controls.Add(this.labelSourceWorksheets);
            this.Controls.Add(this.labelSingleRangeAction);
            this.Controls.Add(this.labelRowsCount);
            this.Controls.Add(this.labelFinishMessage);
            this.Controls.Add(this.labelRowsCountLabel);
            this.Controls.Add(this.progressBarSearch);
            this.Controls.Add(this.wizardStepControl);
            this.Name = "FinishTab";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ObroVik.AddIns.AdxControls.Label labelSingleRangeAction;
        private ObroVik.AddIns.AdxControls.Label labelSourceWorksheets;
        private ObroVik.AddIns.AdxControls.Label labelCurrentSettings;
    }
}
