#pragma warning disable 1591
namespace ObroVik.AddIns.XLConsolidate.Localization {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ui {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ui() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObroVik.AddIns.XLConsolidate.Localization.ui", typeof(ui).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string addFileDialogFilter {
            get {
                return ResourceManager.GetString("addFileDialogFilter", resourceCulture);
            }
        }
        
        internal static string addFileDialogTitle {
            get {
                return ResourceManager.GetString("addFileDialogTitle", resourceCulture);
            }
        }
        
        internal static string btnAddFile {
            get {
                return ResourceManager.GetString("btnAddFile", resourceCulture);
            }
        }
        
        internal static string btnBack {
            get {
                return ResourceManager.GetString("btnBack", resourceCulture);
            }
        }
        
        internal static string btnCancel {
            get {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }
        
        internal static string btnCancelToStop {
            get {
                return ResourceManager.GetString("btnCancelToStop", resourceCulture);
            }
        }
        
        internal static string btnCollapseAll {
            get {
                return ResourceManager.GetString("btnCollapseAll", resourceCulture);
            }
        }
        
        internal static string btnExpandAll {
            get {
                return ResourceManager.GetString("btnExpandAll", resourceCulture);
            }
        }
        
        internal static string btnNext {
            get {
                return ResourceManager.GetString("btnNext", resourceCulture);
            }
        }
        
        internal static string btnNextToCombine {
            get {
                return ResourceManager.GetString("btnNextToCombine", resourceCulture);
            }
        }
        
        internal static string btnNextToConsolidate {
            get {
                return ResourceManager.GetString("btnNextToConsolidate", resourceCulture);
            }
        }
        
        internal static string btnNextToCopySeveral {
            get {
                return ResourceManager.GetString("btnNextToCopySeveral", resourceCulture);
            }
        }
        
        internal static string btnNextToFinish {
            get {
                return ResourceManager.GetString("btnNextToFinish", resourceCulture);
            }
        }
        
        internal static string btnRemoveFile {
            get {
                return ResourceManager.GetString("btnRemoveFile", resourceCulture);
            }
        }
        
        internal static string CaptionStep1 {
            get {
                return ResourceManager.GetString("CaptionStep1", resourceCulture);
            }
        }
        
        internal static string CaptionStep2 {
            get {
                return ResourceManager.GetString("CaptionStep2", resourceCulture);
            }
        }
        
        internal static string CaptionStep3 {
            get {
                return ResourceManager.GetString("CaptionStep3", resourceCulture);
            }
        }
        
        internal static string CaptionStep4 {
            get {
                return ResourceManager.GetString("CaptionStep4", resourceCulture);
            }
        }
        
        internal static string CaptionStep5 {
            get {
                return ResourceManager.GetString("CaptionStep5", resourceCulture);
            }
        }
        
        internal static string CaptionWizard {
            get {
                return ResourceManager.GetString("CaptionWizard", resourceCulture);
            }
        }
        
        internal static string CaptionWizardCombine {
            get {
                return ResourceManager.GetString("CaptionWizardCombine", resourceCulture);
            }
        }
        
        internal static string CaptionWizardCombineWithStep {
            get {
                return ResourceManager.GetString("CaptionWizardCombineWithStep", resourceCulture);
            }
        }
        
        internal static string CaptionWizardConsolidate {
            get {
                return ResourceManager.GetString("CaptionWizardConsolidate", resourceCulture);
            }
        }
        
        internal static string CaptionWizardConsolidateWithStep {
            get {
                return ResourceManager.GetString("CaptionWizardConsolidateWithStep", resourceCulture);
            }
        }
        
        internal static string CaptionWizardCopySeveral {
            get {
                return ResourceManager.GetString("CaptionWizardCopySeveral", resourceCulture);
            }
        }
        
        internal static string CaptionWizardCopySeveralWithStep {
            get {
                return ResourceManager.GetString("CaptionWizardCopySeveralWithStep", resourceCulture);
            }
        }
        
        internal static string cbAddBlankColumnBetweenData {
            get {
                return ResourceManager.GetString("cbAddBlankColumnBetweenData", resourceCulture);
            }
        }
        
        internal static string cbAddBlankRowBetweenData {
            get {
                return ResourceManager.GetString("cbAddBlankRowBetweenData", resourceCulture);
            }
        }
        
        internal static string cbCopyByActiveColumns {
            get {
                return ResourceManager.GetString("cbCopyByActiveColumns", resourceCulture);
            }
        }
        
        internal static string cbCopyFormats {
            get {
                return ResourceManager.GetString("cbCopyFormats", resourceCulture);
            }
        }
        
        internal static string cbCopyTablesWithTheirHeaders {
            get {
                return ResourceManager.GetString("cbCopyTablesWithTheirHeaders", resourceCulture);
            }
        }
        
        internal static string cbTableHaveHeaders {
            get {
                return ResourceManager.GetString("cbTableHaveHeaders", resourceCulture);
            }
        }
        
        internal static string checkEdit1 {
            get {
                return ResourceManager.GetString("checkEdit1", resourceCulture);
            }
        }
        
        internal static string chUseHeader {
            get {
                return ResourceManager.GetString("chUseHeader", resourceCulture);
            }
        }
        
        internal static string chUseLeftColumn {
            get {
                return ResourceManager.GetString("chUseLeftColumn", resourceCulture);
            }
        }
        
        internal static string ClearCheckboxToUnselectAll {
            get {
                return ResourceManager.GetString("ClearCheckboxToUnselectAll", resourceCulture);
            }
        }
        
        internal static string colSheetsName {
            get {
                return ResourceManager.GetString("colSheetsName", resourceCulture);
            }
        }
        
        internal static string colSheetsRange {
            get {
                return ResourceManager.GetString("colSheetsRange", resourceCulture);
            }
        }
        
        internal static string commandBarButtonCaption {
            get {
                return ResourceManager.GetString("commandBarButtonCaption", resourceCulture);
            }
        }
        
        internal static string commandBarButtonTooltipText {
            get {
                return ResourceManager.GetString("commandBarButtonTooltipText", resourceCulture);
            }
        }
        
        internal static string commandBarPopupButtonCaption {
            get {
                return ResourceManager.GetString("commandBarPopupButtonCaption", resourceCulture);
            }
        }
        
        internal static string CopyDestRadiobuttonsCaption {
            get {
                return ResourceManager.GetString("CopyDestRadiobuttonsCaption", resourceCulture);
            }
        }
        
        internal static string CopySeveralStep1Tooltip {
            get {
                return ResourceManager.GetString("CopySeveralStep1Tooltip", resourceCulture);
            }
        }
        
        internal static string FirstRangeRowContentCaption {
            get {
                return ResourceManager.GetString("FirstRangeRowContentCaption", resourceCulture);
            }
        }
        
        internal static string gbCurrentSettings {
            get {
                return ResourceManager.GetString("gbCurrentSettings", resourceCulture);
            }
        }
        
        internal static string LabelCopyByColumns {
            get {
                return ResourceManager.GetString("LabelCopyByColumns", resourceCulture);
            }
        }
        
        internal static string LabelDataCopyMode {
            get {
                return ResourceManager.GetString("LabelDataCopyMode", resourceCulture);
            }
        }
        
        internal static string LabelDataPasteMode {
            get {
                return ResourceManager.GetString("LabelDataPasteMode", resourceCulture);
            }
        }
        
        internal static string LabelDataPlaceMode {
            get {
                return ResourceManager.GetString("LabelDataPlaceMode", resourceCulture);
            }
        }
        
        internal static string laPasteAllDescriptionAdvCopyOptions {
            get {
                return ResourceManager.GetString("laPasteAllDescriptionAdvCopyOptions", resourceCulture);
            }
        }
        
        internal static string laPasteLinksDescriptionAdvCopyOptions {
            get {
                return ResourceManager.GetString("laPasteLinksDescriptionAdvCopyOptions", resourceCulture);
            }
        }
        
        internal static string laPasteValuesDescriptionAdvCopyOptions {
            get {
                return ResourceManager.GetString("laPasteValuesDescriptionAdvCopyOptions", resourceCulture);
            }
        }
        
        internal static string laTabDescriptionCopySeveralType {
            get {
                return ResourceManager.GetString("laTabDescriptionCopySeveralType", resourceCulture);
            }
        }
        
        internal static string lblConsolidationFunction {
            get {
                return ResourceManager.GetString("lblConsolidationFunction", resourceCulture);
            }
        }
        
        internal static string lblFinishMessage {
            get {
                return ResourceManager.GetString("lblFinishMessage", resourceCulture);
            }
        }
        
        internal static string lblRowsCountLabel {
            get {
                return ResourceManager.GetString("lblRowsCountLabel", resourceCulture);
            }
        }
        
        internal static string lblSingleRangeAction {
            get {
                return ResourceManager.GetString("lblSingleRangeAction", resourceCulture);
            }
        }
        
        internal static string MarkCheckboxToSelectAll {
            get {
                return ResourceManager.GetString("MarkCheckboxToSelectAll", resourceCulture);
            }
        }
        
        internal static string ModePageSelectModeRadiobuttonsCaption {
            get {
                return ResourceManager.GetString("ModePageSelectModeRadiobuttonsCaption", resourceCulture);
            }
        }
        
        internal static string NamesColumnCaption {
            get {
                return ResourceManager.GetString("NamesColumnCaption", resourceCulture);
            }
        }
        
        internal static string NoneColumnValue {
            get {
                return ResourceManager.GetString("NoneColumnValue", resourceCulture);
            }
        }
        
        internal static string NumberOccurrences {
            get {
                return ResourceManager.GetString("NumberOccurrences", resourceCulture);
            }
        }
        
        internal static string pbProcessing {
            get {
                return ResourceManager.GetString("pbProcessing", resourceCulture);
            }
        }
        
        internal static string ProgBarCaptionAddingFiles {
            get {
                return ResourceManager.GetString("ProgBarCaptionAddingFiles", resourceCulture);
            }
        }
        
        internal static string ProgBarCaptionSelectingRanges {
            get {
                return ResourceManager.GetString("ProgBarCaptionSelectingRanges", resourceCulture);
            }
        }
        
        internal static string rbConsolidateByCategory {
            get {
                return ResourceManager.GetString("rbConsolidateByCategory", resourceCulture);
            }
        }
        
        internal static string rbConsolidateByPosition {
            get {
                return ResourceManager.GetString("rbConsolidateByPosition", resourceCulture);
            }
        }
        
        internal static string rbCopyOneUnder {
            get {
                return ResourceManager.GetString("rbCopyOneUnder", resourceCulture);
            }
        }
        
        internal static string rbCopySideBySide {
            get {
                return ResourceManager.GetString("rbCopySideBySide", resourceCulture);
            }
        }
        
        internal static string rbCopyToExistingSheet {
            get {
                return ResourceManager.GetString("rbCopyToExistingSheet", resourceCulture);
            }
        }
        
        internal static string rbCopyToNewSheet {
            get {
                return ResourceManager.GetString("rbCopyToNewSheet", resourceCulture);
            }
        }
        
        internal static string rbCopyToNewWorkbook {
            get {
                return ResourceManager.GetString("rbCopyToNewWorkbook", resourceCulture);
            }
        }
        
        internal static string rbModeConsolidateToOneSheet {
            get {
                return ResourceManager.GetString("rbModeConsolidateToOneSheet", resourceCulture);
            }
        }
        
        internal static string rbModeCopyAndGroupSameNameSheet {
            get {
                return ResourceManager.GetString("rbModeCopyAndGroupSameNameSheet", resourceCulture);
            }
        }
        
        internal static string rbModeCopySheetsToOneBook {
            get {
                return ResourceManager.GetString("rbModeCopySheetsToOneBook", resourceCulture);
            }
        }
        
        internal static string rbModeCopyToOneSheet {
            get {
                return ResourceManager.GetString("rbModeCopyToOneSheet", resourceCulture);
            }
        }
        
        internal static string rbModeCopyToOneSheetPerBook {
            get {
                return ResourceManager.GetString("rbModeCopyToOneSheetPerBook", resourceCulture);
            }
        }
        
        internal static string rbPasteAll {
            get {
                return ResourceManager.GetString("rbPasteAll", resourceCulture);
            }
        }
        
        internal static string rbPasteLinks {
            get {
                return ResourceManager.GetString("rbPasteLinks", resourceCulture);
            }
        }
        
        internal static string rbPasteValues {
            get {
                return ResourceManager.GetString("rbPasteValues", resourceCulture);
            }
        }
        
        internal static string repositorySelectRangeEdit {
            get {
                return ResourceManager.GetString("repositorySelectRangeEdit", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCombineCaption {
            get {
                return ResourceManager.GetString("ribbonButtonCombineCaption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCombineCaptionR2017 {
            get {
                return ResourceManager.GetString("ribbonButtonCombineCaptionR2017", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCombineScreenTip {
            get {
                return ResourceManager.GetString("ribbonButtonCombineScreenTip", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCombineSuperTip {
            get {
                return ResourceManager.GetString("ribbonButtonCombineSuperTip", resourceCulture);
            }
        }
        
        internal static string ribbonButtonConsolidateCaption {
            get {
                return ResourceManager.GetString("ribbonButtonConsolidateCaption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonConsolidateCaptionR2017 {
            get {
                return ResourceManager.GetString("ribbonButtonConsolidateCaptionR2017", resourceCulture);
            }
        }
        
        internal static string ribbonButtonConsolidateScreenTip {
            get {
                return ResourceManager.GetString("ribbonButtonConsolidateScreenTip", resourceCulture);
            }
        }
        
        internal static string ribbonButtonConsolidateSuperTip {
            get {
                return ResourceManager.GetString("ribbonButtonConsolidateSuperTip", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy1Caption {
            get {
                return ResourceManager.GetString("ribbonButtonCopy1Caption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy1Description {
            get {
                return ResourceManager.GetString("ribbonButtonCopy1Description", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy2Caption {
            get {
                return ResourceManager.GetString("ribbonButtonCopy2Caption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy2Description {
            get {
                return ResourceManager.GetString("ribbonButtonCopy2Description", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy3Caption {
            get {
                return ResourceManager.GetString("ribbonButtonCopy3Caption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy3Description {
            get {
                return ResourceManager.GetString("ribbonButtonCopy3Description", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy4Caption {
            get {
                return ResourceManager.GetString("ribbonButtonCopy4Caption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy4Description {
            get {
                return ResourceManager.GetString("ribbonButtonCopy4Description", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopy5Caption {
            get {
                return ResourceManager.GetString("ribbonButtonCopy5Caption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopySeveralCaption {
            get {
                return ResourceManager.GetString("ribbonButtonCopySeveralCaption", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopySeveralCaptionR2017 {
            get {
                return ResourceManager.GetString("ribbonButtonCopySeveralCaptionR2017", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopySeveralScreenTip {
            get {
                return ResourceManager.GetString("ribbonButtonCopySeveralScreenTip", resourceCulture);
            }
        }
        
        internal static string ribbonButtonCopySeveralSuperTip {
            get {
                return ResourceManager.GetString("ribbonButtonCopySeveralSuperTip", resourceCulture);
            }
        }
        
        internal static string ribbonGroupCaption {
            get {
                return ResourceManager.GetString("ribbonGroupCaption", resourceCulture);
            }
        }
        
        internal static string ribbonMenuSeparator {
            get {
                return ResourceManager.GetString("ribbonMenuSeparator", resourceCulture);
            }
        }
        
        internal static string selectDestinationCell {
            get {
                return ResourceManager.GetString("selectDestinationCell", resourceCulture);
            }
        }
        
        internal static string selectRangeDialog {
            get {
                return ResourceManager.GetString("selectRangeDialog", resourceCulture);
            }
        }
        
        internal static string stepSheetsSelectRangePrompt {
            get {
                return ResourceManager.GetString("stepSheetsSelectRangePrompt", resourceCulture);
            }
        }
        
        internal static string tabCaption {
            get {
                return ResourceManager.GetString("tabCaption", resourceCulture);
            }
        }
        
        internal static string tabCaptionDpi150 {
            get {
                return ResourceManager.GetString("tabCaptionDpi150", resourceCulture);
            }
        }
        
        internal static string txtAddOptionsCombine {
            get {
                return ResourceManager.GetString("txtAddOptionsCombine", resourceCulture);
            }
        }
        
        internal static string txtAddOptionsCopySeveral {
            get {
                return ResourceManager.GetString("txtAddOptionsCopySeveral", resourceCulture);
            }
        }
        
        internal static string txtAdvCopyOptions {
            get {
                return ResourceManager.GetString("txtAdvCopyOptions", resourceCulture);
            }
        }
        
        internal static string txtConsolidateOptions {
            get {
                return ResourceManager.GetString("txtConsolidateOptions", resourceCulture);
            }
        }
        
        internal static string txtConsolidateType {
            get {
                return ResourceManager.GetString("txtConsolidateType", resourceCulture);
            }
        }
        
        internal static string txtCopyOptions {
            get {
                return ResourceManager.GetString("txtCopyOptions", resourceCulture);
            }
        }
        
        internal static string txtDefaultRangeIsUsed {
            get {
                return ResourceManager.GetString("txtDefaultRangeIsUsed", resourceCulture);
            }
        }
        
        internal static string txtDestination {
            get {
                return ResourceManager.GetString("txtDestination", resourceCulture);
            }
        }
        
        internal static string txtProceedNextStepWillbeIncomplete {
            get {
                return ResourceManager.GetString("txtProceedNextStepWillbeIncomplete", resourceCulture);
            }
        }
        
        internal static string txtProcessing {
            get {
                return ResourceManager.GetString("txtProcessing", resourceCulture);
            }
        }
        
        internal static string txtProcessInitSheets {
            get {
                return ResourceManager.GetString("txtProcessInitSheets", resourceCulture);
            }
        }
        
        internal static string txtReading {
            get {
                return ResourceManager.GetString("txtReading", resourceCulture);
            }
        }
        
        internal static string txtSelectColumnsTabDescriptionCombine {
            get {
                return ResourceManager.GetString("txtSelectColumnsTabDescriptionCombine", resourceCulture);
            }
        }
        
        internal static string txtSelectColumnsToCombine {
            get {
                return ResourceManager.GetString("txtSelectColumnsToCombine", resourceCulture);
            }
        }
        
        internal static string txtSelectSheetsCombine {
            get {
                return ResourceManager.GetString("txtSelectSheetsCombine", resourceCulture);
            }
        }
        
        internal static string txtSelectSheetsConsolidation {
            get {
                return ResourceManager.GetString("txtSelectSheetsConsolidation", resourceCulture);
            }
        }
        
        internal static string txtSelectSheetsCopySeveral {
            get {
                return ResourceManager.GetString("txtSelectSheetsCopySeveral", resourceCulture);
            }
        }
        
        internal static string txtSelectSheetsTabDescriptionCombine {
            get {
                return ResourceManager.GetString("txtSelectSheetsTabDescriptionCombine", resourceCulture);
            }
        }
        
        internal static string txtTypeCopySeveral {
            get {
                return ResourceManager.GetString("txtTypeCopySeveral", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
