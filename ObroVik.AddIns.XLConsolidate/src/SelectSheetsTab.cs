/*
 * Shows the workbooks open in Excel, plus files the user adds, as a checkable two-level tree of
 * workbooks and their visible worksheets, and lets the user pick a source range for each sheet.
 * When the tab gets a parent, doParentChanged subscribes to the owner's RangeSelected event, fills
 * the tree from Excel once, and refreshes each sheet's range text. Clicks, Enter/Space and check
 * changes are posted through the AsyncDispatcher with short delays; the posted work opens or
 * activates the workbook and selects the sheet's range in Excel. Validate checks each checked
 * sheet's range and the number of checked sheets, then PrepareActionData copies the checked books
 * and sheets into ActionProcess.Instance.ActionData. The treeUpdating flag silences the focus and
 * expand handlers while the code changes the tree itself, and Excel COM objects fetched here are
 * released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.XLConsolidate.Localization;

using ExcelDataReader;
using ExcelDataReader.Core;

using Microsoft.Office.Interop.Excel;
using ObroVik.NativeMethods;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
	/// <summary>
	/// Level-0 tree nodes carry a WorkbookInfo in Tag and level-1 nodes carry a SheetInfo; most
	/// methods below tell the two kinds apart by that tag or by Level.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SelectSheetsTab : CustomTab
	{
		/// <summary>
		/// Set when Return goes down in the tree, so that only a Return whose KeyDown the tree also
		/// saw triggers activation on KeyUp.
		/// </summary>
		bool handleNextEnterUp = false;
		/// <summary>
		/// Taken from the wizard; used to run node activation and check handling later, after the
		/// delay given in each call.
		/// </summary>
		AsyncDispatcher asyncDispatcher = null;

		private const int workbookImageIndex = 0;
		private const int worksheetImageIndex = 1;
		/// <summary>
		/// Guards addOpenedWorkbooks so the tree is filled from Excel only on the first attach, not
		/// on every return to this tab.
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// Last node the user checked or focused.
		/// </summary>
		public TableNode activeNode = null;
		/// <summary>
		/// Starts true, so focus and expand events raised while the tab is being built are ignored
		/// until doParentChanged clears it.
		/// </summary>
		private bool treeUpdating = true;
		/// <summary>
		/// True between HeaderCheckedChanging and HeaderCheckedChanged, so that a header toggle
		/// does not post one ResetColumns callback per node.
		/// </summary>
		private bool headerCheckedChanging = false;

		internal bool IsExpandedAll
		{
			get { return isExpandedAll; }
			// Relabels the button only when the value really changes.
			set
			{
				if (isExpandedAll != value)
				{
					isExpandedAll = value;
					buttonExpandAll.Text = isExpandedAll ? ui.btnCollapseAll : ui.btnExpandAll;
				}
			}
		}
		private bool isExpandedAll = false;

		/// <summary>
		/// Positions the description label and the tree per wizard type, using DPIUtils to scale
		/// the 96-DPI pixel values to the current DPI.
		/// </summary>
		public SelectSheetsTab(CwwWizard wizard) : base(wizard, WizardTabId.SelectSheetsTab)
		{
			Parent = wizard;
			Id = WizardTabId.SelectSheetsTab;

			InitializeComponent();

			asyncDispatcher = wizard.AsyncDispatcher;
			tree.Nodes.Clear();
			initialized = false;
			tree.FocusedNodeChanged += onTree_FocusedNodeChanged;

			// Hidden by default; only the Combine case below makes the bottom panel with the
			// column checkbox visible.
			panelBottom.Visible = false;
			checkBoxSelectColumn.Checked = AppOptions.Instance.EnableSelectColumns;

			// Combine shows the description label and shortens the tree to make room for it; the
			// copy types hide the step tooltip; any other type only hides the label.
			switch (owner.WizardType)
			{
				case WizardType.Consolidate:
					lableTabDescription.Visible = false;
					tree.Location = new System.Drawing.Point(DPIUtils.GetDPISize(18, DPI), DPIUtils.GetDPISize(86, DPI));
					tree.Size = new System.Drawing.Size(DPIUtils.GetDPISize(570, DPI), DPIUtils.GetDPISize(269, DPI));
					wizardStepControl.CaptionSuperToolTipImageSprite = AddinDPISprites.Consolidate_1st_step;
					wizardStepControl.CaptionToolTipVisible = true;
					break;

				case WizardType.Combine:
					panelBottom.Visible = true;
					lableTabDescription.Visible = true;
					lableTabDescription.Location = new System.Drawing.Point(DPIUtils.GetDPISize(18, DPI), DPIUtils.GetDPISize(72, DPI));
					tree.Location = new System.Drawing.Point(DPIUtils.GetDPISize(18, DPI), DPIUtils.GetDPISize(99, DPI));
					tree.Size = new System.Drawing.Size(DPIUtils.GetDPISize(570, DPI), DPIUtils.GetDPISize(236, DPI));
					wizardStepControl.CaptionSuperToolTipImageSprite = AddinDPISprites.Combine_Worksheets_Step_1;
					wizardStepControl.CaptionToolTipVisible = true;
					break;

				case WizardType.CopySeveral:
				case WizardType.Copy1Several:
				case WizardType.Copy2Several:
				case WizardType.Copy3Several:
				case WizardType.Copy4Several:
					lableTabDescription.Visible = false;
					wizardStepControl.CaptionToolTipVisible = false;
					tree.Location = new System.Drawing.Point(DPIUtils.GetDPISize(18, DPI), DPIUtils.GetDPISize(86, DPI));
					tree.Size = new System.Drawing.Size(DPIUtils.GetDPISize(570, DPI), DPIUtils.GetDPISize(244, DPI));
					break;
				default:
					lableTabDescription.Visible = false;
					break;
			}
			// Runs after the switch, so localized captions replace the designer text, and
			// updateExpandButton then sets the expand button text from the tree state.
			applyLanguage();
			updateExpandButton();
		}

		private void applyLanguage()
		{
			tableColumnSheetsName.Caption = ui.colSheetsName;
			tableColumnSheetsRange.Caption = ui.colSheetsRange;
			// Buttons[0] and Buttons[1] are the select-range and auto-expand buttons, in the order
			// InitializeComponent adds them to the range column.
			tableColumnSheetsRange.Buttons[0].ImageSprite = DPISprites.SelectRange;
			tableColumnSheetsRange.Buttons[0].SetTooltip(strings.ButtonSelectRangeTooltip);
			tableColumnSheetsRange.Buttons[1].ImageSprite = DPISprites.ExpandRange;
			tableColumnSheetsRange.Buttons[1].SetTooltip(strings.ButtonExpandRangeTooltip);
			buttonRemoveFile.Text = ui.btnRemoveFile;
			buttonAddFile.Text = ui.btnAddFile;
			addFileDialog.Title = ui.addFileDialogTitle;
			addFileDialog.Filter = ui.addFileDialogFilter;
			buttonExpandAll.Text = ui.btnExpandAll;
			lableTabDescription.Text = ui.laTabDescriptionCopySeveralType;
			
			wizardStepControl.CaptionText = owner.CaptionText(Id);
			buttonSelectRange.SetTooltip(ObroVik.AddIns.Templates.Localization.ui.buttonSelectRangeTooltip);
		}

		/// <summary>
		/// Subscribes to ParentChanged and also calls the handler directly, so a tab that already
		/// has a parent is set up now.
		/// </summary>
		internal override void Initialize()
		{
			ParentChanged += new EventHandler(onParentChanged);
			onParentChanged(null, null);
		}

		/// <summary>
		/// Combine also requires the range to pass the ContainDatasheet check; every type requires
		/// rows and columns. A new array is built on each read.
		/// </summary>
		private LaunchConditions.lcKind[] checkConditions
		{
			get
			{
				LaunchConditions.lcKind[] conditions;
				if (owner.WizardType == WizardType.Combine)
				{
					conditions = new LaunchConditions.lcKind[] { LaunchConditions.lcKind.ContainRows, LaunchConditions.lcKind.ContainCols, LaunchConditions.lcKind.ContainDatasheet };
				}
				else
				{
					conditions = new LaunchConditions.lcKind[] { LaunchConditions.lcKind.ContainRows, LaunchConditions.lcKind.ContainCols };
				}
				return conditions;
			}
		}

		/// <summary>
		/// Walks only checked workbook nodes and counts their checked sheets. Each range is
		/// revalidated unless SkipValidateRange is set. The first invalid sheet of a book stops the
		/// scan at once: later books are not examined, a warning is shown (unless skipping) and
		/// that sheet node gets focus. A sheet whose GetRange returns null still counts but is not
		/// validated.
		/// </summary>
		bool checkAndSelectSheetNodes(bool SkipValidateRange = false)
		{
			int checkedCount = 0;
			foreach (TableNode bookNode in tree.Nodes)
			{
				if (bookNode.Checked)
				{
					TableNode failedRangeNode = null;
					foreach (TableNode sheetNode in bookNode.Nodes)
					{
						SheetInfo sheetInfo = sheetNode.Tag as SheetInfo;

						if (sheetNode.Checked && sheetInfo != null)
						{
							checkedCount++;
							Microsoft.Office.Interop.Excel.Range table = sheetInfo.GetRange();
							if (table != null)
							{
								if (!SkipValidateRange)
								{
									sheetInfo.SetRangeAddressValid(table, true, checkConditions, owner.getIcon());
								}
								if (!sheetInfo.RangeIsValid && (failedRangeNode == null))
								{
									failedRangeNode = sheetNode;
								}
								adxUtils.ReleaseComObject(table);
							}
						}
					}
					if (failedRangeNode != null)
					{
						if (!SkipValidateRange)
						{
							Messages.ShowWarning(owner.getIcon(), messages.msgWarningRangesError, AddinManager.CurrentMessageCaption);
						}
						failedRangeNode.Focused = true;
						return false;
					}
				}
			}

			// Consolidate, CopySeveral and Copy3Several need one checked sheet, the other types
			// two. Example: Combine with one checked sheet gives 1 < 2, so it fails with
			// msgWarningNoSheetsSelected; with none it fails with msgWarningNoSheetSelected.
			if ((owner.WizardType == WizardType.Consolidate || owner.WizardType == WizardType.CopySeveral || owner.WizardType == WizardType.Copy3Several) ? checkedCount < 1 : checkedCount < 2)
			{
				if (!SkipValidateRange)
				{
					string msg = (checkedCount < 1) ? messages.msgWarningNoSheetSelected : messages.msgWarningNoSheetsSelected;
					Messages.ShowWarning(owner.getIcon(), msg, AddinManager.CurrentMessageCaption);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Order matters: ActionData is rebuilt only after the tree has passed both checks, and
		/// only then does the base validation run.
		/// </summary>
		internal override bool Validate()
		{
			if (tree.Nodes.Count == 0)
			{
				Messages.ShowWarning(owner.getIcon(), messages.msgWarningNoWrokbooksInList, AddinManager.CurrentMessageCaption);
				return false;
			}

			if (!checkAndSelectSheetNodes())
			{
				return false;
			}

			PrepareActionData();

			return base.Validate();
		}

		void nodeChecked(TableNode node)
		{
			// Any check change discards the column choices already stored in ActionData.
			ActionProcess.Instance.ActionData.ResetColumns();
		}

		/// <summary>
		/// Acts only on a checked workbook node and only when activate is true; with activate false
		/// it does nothing. Otherwise it expands the node, opens the file (marking it as not
		/// closable) or activates it, then fills in the range text of Excel's active sheet,
		/// validates it without a message and selects it.
		/// </summary>
		void bookNodeChecked(TableNode node, bool activate)
		{
			if (node.Level == 0)
			{
				WorkbookInfo bookInfo = node.Tag as WorkbookInfo;
				if (bookInfo != null && node.Checked)
				{
					if (activate)
					{
						node.ExpandAll();
						if (!bookInfo.IsOpened)
						{
							openWorkbook(bookInfo);
							bookInfo.CanClose = false;
						}
						else
						{
							bookInfo.Activate();
						}
						TableNode activeSheetNode = null;
						ExcelHelper.GetActiveSheet(bookInfo.Book, (sheet) =>
						{
							activeSheetNode = findSheetNode(node, sheet.Name);
						});
						if (activeSheetNode != null)
						{
							SheetInfo sheetInfo = activeSheetNode.Tag as SheetInfo;
							sheetInfo.InitData((table, addressLocal) =>
							{
								updateNodeInfo(activeSheetNode, addressLocal);
								sheetInfo.SetRangeAddressValid(table, false, checkConditions, owner.getIcon());
								owner.SelectRange(table);
							}, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// For a checked sheet node with activate true, opens or activates its workbook and then
		/// activates the worksheet.
		/// </summary>
		void sheetNodeChecked(TableNode node, bool activate)
		{
			if (node.Level > 0 && node.Checked)
			{
				if (activate)
				{
					SheetInfo sheetInfo = node.Tag as SheetInfo;
					if (sheetInfo != null)
					{
						WorkbookInfo bookInfo = sheetInfo.BookInfo;
						if (!bookInfo.IsOpened)
						{
							openWorkbook(bookInfo);
						}
						else
						{
							bookInfo.Activate();
						}
						sheetInfo.ActivateWorksheet();
					}
				}
			}
		}

		/// <summary>
		/// Keeps the wizard topmost while Excel opens the file, then prunes tree nodes whose
		/// workbooks no longer exist.
		/// </summary>
		void openWorkbook(WorkbookInfo bookInfo)
		{
			owner.OwnerHandle = IntPtr.Zero;
			this.Cursor = Cursors.WaitCursor;
			owner.TopMost = true;
			try
			{
				bookInfo.Open();
				checkWorkbooksExists();
			}
			finally
			{
				// TopMost is dropped 200 ms later rather than at once; Excel main windows are
				// disabled again and the cursor restored even if Open throws.
				owner.AsyncDispatcher.PostCallback((param) => { owner.TopMost = false; }, null, 200);
				SelectionManager.EnableXlMainWindows(false);
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// A workbook node is dropped only when its FullName is not a file on disk and no workbook
		/// open in Excel has exactly the same FullName, so unsaved open workbooks stay.
		/// </summary>
		private void checkWorkbooksExists()
		{
			if (tree.Nodes == null)
			{
				return;
			}
			if (tree.Nodes.Count == 0)
			{
				return;
			}
			Workbooks books = null;
			try
			{
				List<TableNode> removingList = new List<TableNode>();
				foreach (TableNode bookNode in tree.Nodes)
				{
					WorkbookInfo book = bookNode.Tag as WorkbookInfo;
					if (book != null)
					{
						if (!File.Exists(book.FullName))
						{
							if (books == null)
							{
								// The Workbooks collection is fetched once, and only when some
								// node's file is missing; the finally block releases it.
								books = adxExcelUtils.Application.excelApp.Workbooks;
							}

							bool hasFound = false;
							// COM collections are 1-based. Each item is released in the finally
							// block, including the one matched before the break.
							for (int i = 1; i <= books.Count; i++)
							{
								Workbook excelBook = null;
								try
								{
									excelBook = books[i];
									if (excelBook == null)
									{
										continue;
									}
									if (excelBook.FullName == book.FullName)
									{
										hasFound = true;
										break;
									}
								}
								finally
								{
									if (excelBook != null)
									{
										adxUtils.ReleaseComObject(excelBook);
									}
									excelBook = null;
								}
							}
							if (!hasFound)
							{
								bookNode.Checked = false;
								removingList.Add(bookNode);
								// Clears the shared active sheet if it belonged to a workbook
								// being removed.
								if ((ActionProcess.Instance.ActiveSheet != null) && book.Sheets.Contains(ActionProcess.Instance.ActiveSheet))
								{
									ActionProcess.Instance.ActiveSheet = null;
								}
							}
						}
					}
				}
				if (removingList.Count == 0)
				{
					return;
				}

				tree.BeginLoadNodes();
				// Reading Worksheet from the saved selection throws if its workbook is gone; in
				// that case the saved range is released and cleared before the nodes are removed.
				if (owner.localOptions.savedSelectedRange != null)
				{
					bool isValid = true;
					Microsoft.Office.Interop.Excel.Worksheet excelSheet = null;
					try
					{
						excelSheet = owner.localOptions.savedSelectedRange.Worksheet;
					}
					catch (Exception)
					{
						isValid = false;
					}
					finally
					{
						if (excelSheet != null)
						{
							adxUtils.ReleaseComObject(excelSheet);
						}
						excelSheet = null;
					}
					if (!isValid)
					{
						adxUtils.ReleaseComObject(owner.localOptions.savedSelectedRange);
						owner.localOptions.savedSelectedRange = null;
					}
				}
				foreach (TableNode bookNode in removingList)
				{
					tree.Nodes.Remove(bookNode);
				}
			}
			finally
			{
				if (books != null)
				{
					adxUtils.ReleaseComObject(books);
				}
				books = null;
				tree.EndLoadNodes();
			}
		}

		/// <summary>
		/// Activates the given node, or the focused node when null. A sheet node becomes the shared
		/// ActiveSheet; a workbook node is resolved to its sheet node by Excel's active sheet name.
		/// Closed workbooks are opened first. The range is selected in Excel only when the sheet
		/// node is checked and already has a wrapper; focus returns to the tree at the end.
		/// </summary>
		void activateNode(TableNode node)
		{
			if (node == null)
			{
				node = tree.FocusedNode;
			}
			if (node == null)
			{
				return;
			}
			TableNode activeSheetNode = null;
			WorkbookInfo bookInfo = null;
			SheetInfo sheetInfo = null;
			if (node.Level > 0)
			{
				activeSheetNode = node;
				sheetInfo = node.Tag as SheetInfo;
				ActionProcess.Instance.ActiveSheet = sheetInfo;
				if (sheetInfo != null)
				{
					bookInfo = sheetInfo.BookInfo;
				}
			}
			else
			{
				bookInfo = node.Tag as WorkbookInfo;
			}
			if (bookInfo != null)
			{
				if (!bookInfo.IsOpened)
				{
					openWorkbook(bookInfo);
				}
				else
				{
					bookInfo.Activate();
				}
				if (activeSheetNode == null)
				{
					ExcelHelper.GetActiveSheet(bookInfo.Book, (sheet) =>
					{
						activeSheetNode = findSheetNode(node, sheet.Name);
					});
					if (activeSheetNode != null)
					{
						sheetInfo = activeSheetNode.Tag as SheetInfo;
					}
				}
				if (sheetInfo != null)
				{
					sheetInfo.ActivateWorksheet();
					if (activeSheetNode.Checked && sheetInfo.Wrapper != null)
					{
						Microsoft.Office.Interop.Excel.Range table = sheetInfo.GetRange();
						if (table != null)
						{
							owner.SelectRange(table);
							adxUtils.ReleaseComObject(table);
						}
					}
				}
				tree.Focus();
			}
		}

		void updateNodeInfo(TableNode sheetNode, string rangeAddress)
		{
			// Writes the address into the range column, paired with the default-range text from
			// the resources.
			sheetNode.SetValue(tableColumnSheetsRange, new NodeValueWrapper(rangeAddress, ui.txtDefaultRangeIsUsed));
		}

		/// <summary>
		/// Unlike activateNode, this never opens a closed workbook; for an open one it selects the
		/// sheet's stored range, or just activates the sheet when no wrapper exists yet. The shared
		/// ActiveSheet changes only for a checked sheet node.
		/// </summary>
		void activateNodeWorksheet(TableNode node)
		{
			if (isWorksheetNode(node))
			{
				SheetInfo sheetInfo = (SheetInfo)node.Tag;
				WorkbookInfo bookInfo = sheetInfo.BookInfo;
				if (node.Checked)
				{
					ActionProcess.Instance.ActiveSheet = sheetInfo;
				}
				if (bookInfo.IsOpened)
				{
					bookInfo.Activate();
					if (sheetInfo.Wrapper != null)
					{
						Microsoft.Office.Interop.Excel.Range usedRange = sheetInfo.GetRange();
						owner.SelectRange(usedRange);
						adxUtils.ReleaseComObject(usedRange);
					}
					else
					{
						sheetInfo.ActivateWorksheet();
					}
				}

			}
			else if (isWorkbookNode(node))
			{
				WorkbookInfo bookInfo = (WorkbookInfo)node.Tag;
				if (bookInfo.IsOpened)
				{
					bookInfo.Activate();
				}
			}
		}

		/// <summary>
		/// Opens the book, activates the sheet and lets the wrapper expand its range with the
		/// wizard's selection options; the expanded range then goes through setNewRange like a user
		/// selection.
		/// </summary>
		void autoExpandRange(TableNode node)
		{
			SheetInfo sheetInfo = node.Tag as SheetInfo;
			if (sheetInfo == null)
			{
				return;
			}
			sheetInfo.BookInfo.Open();
			sheetInfo.ActivateWorksheet();
			sheetInfo.CreateWrapper();
			sheetInfo.Wrapper.Expand(owner.SelectRangeOptions, true);

			Microsoft.Office.Interop.Excel.Range table = null;
			try
			{
				table = sheetInfo.Wrapper.GetRange();
				setNewRange(table);
			}
			finally
			{
				if (table != null)
				{
					adxUtils.ReleaseComObject(table);
				}
				table = null;
			}
		}

		/// <summary>
		/// Selection tracking is turned off while the range dialog is open and restored to its
		/// earlier state in the finally block, even if the dialog throws.
		/// </summary>
		void showSelectRangeDialog(TableNode node)
		{
			SheetInfo sheetInfo = node.Tag as SheetInfo;
			if (sheetInfo == null)
			{
				return;
			}
			sheetInfo.BookInfo.Open();
			sheetInfo.ActivateWorksheet();
			sheetInfo.CreateWrapper();

			string oldAddress = sheetInfo.Wrapper.FullAddress;

			bool selectionManagerEnabled = owner.SelectionManager.Enabled;
			try
			{
				owner.SelectionManager.Enabled = false;
				owner.SelectRangeOptions.RangeDialogTitle = AddinManager.CurrentMessageCaption;

				if (sheetInfo.Wrapper.ShowSelectRangeDialog(owner.SelectRangeOptions))
				{
					Microsoft.Office.Interop.Excel.Range table = null;
					try
					{
						table = sheetInfo.Wrapper.GetRange();
						// If the picked range fails the launch conditions, the wrapper goes back
						// to the address it had before the dialog, and the tree keeps its old
						// text.
						if (LaunchConditions.Check(owner.getIcon(), AddinManager.CurrentMessageCaption, checkConditions, table) == LaunchConditions.CheckResult.Failed)
						{
							sheetInfo.Wrapper.Set(oldAddress, false);
						}
						else
						{
							setNewRange(table);
						}
					}
					finally
					{
						if (table != null)
						{
							adxUtils.ReleaseComObject(table);
						}
						table = null;
					}
				}
			}
			finally
			{
				owner.SelectionManager.Enabled = selectionManagerEnabled;
			}
		}

		/// <summary>
		/// Closes the workbook through its info object before dropping the node and the stored
		/// column choices; non-workbook nodes and null are ignored.
		/// </summary>
		void removeWorkbookNode(TableNode workbookNode)
		{
			if ((workbookNode == null) || (!isWorkbookNode(workbookNode)))
			{
				return;
			}

			(workbookNode.Tag as WorkbookInfo).Close(false);
			tree.Nodes.Remove(workbookNode);
			ActionProcess.Instance.ActionData.ResetColumns();
		}

		void addOpenedWorkbooks()
		{
			string activeBookFullName = string.Empty;
			string sheetName = string.Empty;
			// ActiveSheet is typed object, so its Name is read by late-bound reflection and the
			// COM object is released afterwards.
			ExcelHelper.GetActiveWorkbook(AddinManager.GetInstance().ExcelApp, (workbook) =>
			{
				activeBookFullName = workbook.FullName;
				object activeSheet = workbook.ActiveSheet;
				if (activeSheet != null)
				{
					sheetName = (string)activeSheet.GetType().InvokeMember("Name",
					System.Reflection.BindingFlags.GetProperty, null, activeSheet, null);
					adxUtils.ReleaseComObject(activeSheet);
				}
			});

			TableNode activeBookNode = null;
			try
			{
				treeUpdating = true;
				tree.BeginLoadNodes();
				// Screen updating is off while workbooks are listed and is turned back on in the
				// finally block.
				AddinManager.GetInstance().ExcelApp.ScreenUpdating = false;
				ExcelHelper.EnumWorkbooks(AddinManager.GetInstance().ExcelApp, (workbook) =>
				{
					// Only visible workbooks get a node, and each records the name of its own
					// active sheet as StartSheetName.
					if (ExcelHelper.IsWorkbookVisible(workbook))
					{
						activeBookNode = addWorkbookNode(workbook as Workbook);
						WorkbookInfo bookInfo = activeBookNode.Tag as WorkbookInfo;
						if (bookInfo != null)
						{
							ExcelHelper.GetActiveSheet(workbook, (activeSheet) =>
							{
								bookInfo.StartSheetName = activeSheet.Name;
							});
						}
					}
					// The workbook that was active in Excel is checked; bookNodeChecked is called
					// with activate false, so nothing is opened or selected here.
					if (string.Compare(workbook.FullName, activeBookFullName, true) == 0)
					{
						activeBookNode.Checked = true;
						bookNodeChecked(activeBookNode, false);
					}
				});

				// The active sheet node is marked IsFirstActive and focused, with its book
				// expanded.
				TableNode activeSheetNode = findSheetNode(activeBookFullName, sheetName);
				if (activeSheetNode != null)
				{
					TableNode bookNode = activeSheetNode.ParentNode;
					if ((bookNode != null))
					{
						bookNode.ExpandAll();
					}
					SheetInfo activeSheet = activeSheetNode.Tag as SheetInfo;
					if (activeSheet != null)
					{
						activeSheet.IsFirstActive = true;
					}
					setFocusedNode(activeSheetNode);
				}


			}
			finally
			{
				AddinManager.GetInstance().ExcelApp.ScreenUpdating = true;
				tree.EndLoadNodes();
				treeUpdating = false;
			}

			// Exclude stays enabled only while more than one workbook is listed.
			buttonRemoveFile.Enabled = (tree.Nodes.Count > 1);
		}

		/// <summary>
		/// Runs as the work method of the progress dialog and waits until the dialog is shown.
		/// e.DataObj holds the chosen file paths, and the progress maximum is the number of files.
		/// </summary>
		void addClosedWorkbooks(ProgressValueArgs e)
		{
			ProgressForm.DialogShown.WaitOne();
			List<string> fileNames = e.DataObj as List<string>;
			e.MaxValue = fileNames.Count;
			e.Text = ui.ProgBarCaptionAddingFiles;
			int openedByExcel = 0;
			int allOpened = 0;
			treeUpdating = true;
			tree.BeginLoadNodes();
			TableNode newFilesNode = null;
			try
			{
				foreach (string fileName in fileNames)
				{
					// Cancel returns at once; the finally block still ends tree loading, but the
					// final progress update and the button state below are skipped.
					if (e.Cancel)
						return;

					// A file whose name matches a listed workbook is skipped, and that existing
					// node is the one focused at the end.
					if (isDuplicateFileName(fileName, (node) =>
						{
							newFilesNode = node;
						}))
					{
						continue;
					}

					List<string> sheetNames = new List<string>();
					IWorkbook book = null;
					try
					{
						// ExcelDataReader is tried first; if opening throws, Excel's own Workbooks
						// are searched for the file to list its visible sheets instead.
						book = ExcelWorkbook.Open(fileName);
					}
					catch (Exception)
					{
						book = null;
					}

					if (book != null)
					{
						{
							allOpened++;
							IWorkSheets sheets = book.Sheets;
							if (sheets != null)
							{
								foreach (IWorkSheet sheet in sheets)
								{
									if (sheet.VisibleState == SheetVisibility.VISIBLE)
									{
										sheetNames.Add(sheet.Name);
									}
								}
							}
							book.Dispose();
						}
					}
					else
					{
						ExcelHelper.GetWorkbooks(AddinManager.GetInstance().ExcelApp, (books) =>
						{
							openedByExcel++;
							allOpened++;
							ExcelHelper.EnumWorksheets(books, fileName, (sheet) =>
							{
								if (sheet.Visible == XlSheetVisibility.xlSheetVisible)
								{
									sheetNames.Add(sheet.Name);
								}
							});
						});
					}
					// A file with no visible sheets gets no node.
					if ((sheetNames != null) && (sheetNames.Count > 0))
					{
						newFilesNode = addWorkbookNode(fileName, sheetNames);
						if (newFilesNode != null)
						{
							newFilesNode.Expanded = false;
						}
					}
					e.UpdatePosition(e.position + 1);
					// Once any file has been read, the combine column choices are cleared.
					if (allOpened > 0)
					{
						ActionProcess.Instance.ActionData.CombineColumns.Clear();
					}
				}
				// The last node added, or the last duplicate found, receives focus.
				if (newFilesNode != null)
				{
					newFilesNode.Focused = true;
					setFocusedNode(newFilesNode);
				}
			}
			finally
			{
				tree.EndLoadNodes();
				treeUpdating = false;
				tree.Focus();
			}

			// When Excel was used as the fallback, its main windows are disabled again.
			if (openedByExcel > 0)
			{
				SelectionManager.EnableXlMainWindows(false);
			}
			e.UpdatePosition(e.MaxValue);
			buttonRemoveFile.Enabled = (tree.Nodes.Count > 1);
		}

		TableNode addWorkbookNode(string workbookFileName, IEnumerable<string> sheetNames)
		{
			var bookInfo = WorkbookInfo.GetNew(workbookFileName);
			var bookNode = addWorkbookNode(bookInfo);

			foreach (string sheetName in sheetNames)
			{
				addSheetNode(bookNode, bookInfo.AppendSheet(sheetName), false);
			}

			return bookNode;
		}

		TableNode addWorkbookNode(Microsoft.Office.Interop.Excel.Workbook workbook, bool isChecked = false)
		{
			var bookInfo = WorkbookInfo.GetNew(workbook);
			var bookNode = addWorkbookNode(bookInfo);

			foreach (string sheetName in ExcelHelper.GetWorksheetNames(workbook, true))
			{
				addSheetNode(bookNode, bookInfo.AppendSheet(sheetName), isChecked);
			}

			return bookNode;
		}

		/// <summary>
		/// The node key is the full path; the name column shows the file name without extension, so
		/// a book at C:\Data\Q1.xlsx shows as Q1.
		/// </summary>
		TableNode addWorkbookNode(WorkbookInfo bookInfo, bool isChecked = false)
		{
			TableNode bookNode = tree.Nodes.Add(bookInfo.FullName);
			bookNode.Tag = bookInfo;
			bookNode.SetValue(tableColumnSheetsName, Path.GetFileNameWithoutExtension(bookInfo.FullName));
			bookNode.Checked = isChecked;
			return bookNode;
		}

		/// <summary>
		/// A new sheet node starts with a null range address, so the range column shows the
		/// default-range text.
		/// </summary>
		TableNode addSheetNode(TableNode workbookNode, SheetInfo sheetInfo, bool isChecked = false)
		{
			TableNode sheetNode = workbookNode.Nodes.Add(sheetInfo.SheetName,
				new NodeValueWrapper(null, ui.txtDefaultRangeIsUsed));
			sheetNode.Tag = sheetInfo;
			sheetNode.Checked = isChecked;
			return sheetNode;
		}

		bool isWorkbookNode(TableNode node)
		{
			return (node != null) && (node.Tag is WorkbookInfo);
		}

		bool isWorksheetNode(TableNode node)
		{
			return (node != null) && (node.Tag is SheetInfo);
		}

		/// <summary>
		/// Compares file names only, without folders and ignoring case, so D:\a\Sales.xlsx counts
		/// as a duplicate of C:\b\SALES.xlsx.
		/// </summary>
		bool isDuplicateFileName(string filePath, Action<TableNode> getDuplicateNode = null)
		{
			foreach (TableNode node in tree.Nodes)
			{
				WorkbookInfo book = node.Tag as WorkbookInfo;
				if (book != null)
				{
					if (String.Equals(Path.GetFileName(filePath), Path.GetFileName(book.FullName), StringComparison.InvariantCultureIgnoreCase))
					{
						if (getDuplicateNode != null)
						{
							getDuplicateNode(node);
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the action sources from scratch on each call. A checked workbook is added even
		/// when none of its sheets are checked, and then its ProcessSheets list is empty.
		/// </summary>
		internal void PrepareActionData()
		{
			var action = ActionProcess.Instance;
			action.ActionData.Clear();

			foreach (TableNode bookNode in tree.Nodes)
			{
				if (bookNode.Checked)
				{
					WorkbookInfo bookInfo = bookNode.Tag as WorkbookInfo;
					if (bookInfo != null)
					{
						bookInfo.ProcessSheets.Clear();
						action.ActionData.SourceBooks.Add(bookInfo);
						foreach (TableNode sheetNode in bookNode.Nodes)
						{
							SheetInfo sheetInfo = sheetNode.Tag as SheetInfo;
							if (sheetInfo != null && sheetNode.Checked)
							{
								bookInfo.ProcessSheets.Add(sheetInfo);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Leaves treeUpdating false afterwards whatever its value was before the call.
		/// </summary>
		void setFocusedNode(TableNode node)
		{
			treeUpdating = true;
			tree.FocusedNode = node;
			treeUpdating = false;
		}

		/// <summary>
		/// Maps an Excel range to its sheet node by workbook FullName and sheet name. A non-empty
		/// address checks the node and resets the column choices; the sheet info is updated and
		/// validated without a message, and the node shows the wrapper's absolute local address.
		/// </summary>
		void setNewRange(Microsoft.Office.Interop.Excel.Range range)
		{
			string newAddress = ExcelHelper.GetAddressLocal(AddinManager.GetInstance().ExcelApp, range, false);
			TableNode oldNode = tree.FocusedNode;
			TableNode sheetNode = null;

			ExcelHelper.GetWorkbook(range, (book, sheet) =>
			{
				sheetNode = findSheetNode(book.FullName, sheet.Name);
			});
			if (sheetNode != null)
			{
				int oldColumnWidth = tableColumnSheetsRange.Width;
				tree.BeginLoadNodes();
				try
				{
					// Drops a sheet prefix: "Data!$A$1:$D$20" has '!' at index 4, leaving
					// "$A$1:$D$20". An address starting with '!' or without one is used as is.
					int separatorIndex = newAddress.IndexOf('!');
					string rangeAddress = separatorIndex > 0 ? newAddress.Substring(separatorIndex + 1) : newAddress;
					if (!String.IsNullOrEmpty(rangeAddress))
					{
						sheetNode.Checked = true;
						ActionProcess.Instance.ActionData.ResetColumns();
					}
					if (range != null)
					{
						SheetInfo sheetInfo = sheetNode.Tag as SheetInfo;
						if (sheetInfo != null)
						{
							sheetInfo.UpdateData(range);
							sheetInfo.SetRangeAddressValid(range, false, checkConditions, owner.getIcon());
						}
						updateNodeInfo(sheetNode, sheetInfo.Wrapper != null ? sheetInfo.Wrapper.LocalAddressAbsolute : null);
					}

					setFocusedNode(sheetNode);
				}
				finally
				{
					tree.EndLoadNodes();
					// The range column width is restored after loading, because updating the node
					// can change it.
					tableColumnSheetsRange.Width = oldColumnWidth;
				}
				// When the range belongs to a different sheet than the focused one, that sheet's
				// worksheet is activated 10 ms later.
				if (oldNode != sheetNode)
				{
					asyncDispatcher.PostCallback((param) =>
					{
						activateNodeWorksheet(param as TableNode);
						tree.Focus();
					}, sheetNode, 10);
				}
			}
		}

		/// <summary>
		/// Matches the workbook FullName ignoring case and returns the first matching sheet node,
		/// or null.
		/// </summary>
		TableNode findSheetNode(string bookName, string sheetName)
		{
			TableNode node = null;

			foreach (TableNode bookNode in tree.Nodes)
			{
				WorkbookInfo bookInfo = bookNode.Tag as WorkbookInfo;
				if (bookInfo != null && string.Compare(bookInfo.FullName, bookName, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					node = findSheetNode(bookNode, sheetName);
				}
				if (node != null)
					break;
			}
			return node;
		}

		/// <summary>
		/// Sheet names are compared ignoring case.
		/// </summary>
		TableNode findSheetNode(TableNode bookNode, string sheetName)
		{
			foreach (TableNode sheetNode in bookNode.Nodes)
			{
				SheetInfo sheetInfo = sheetNode.Tag as SheetInfo;
				if (sheetInfo != null && string.Compare(sheetInfo.SheetName, sheetName, true) == 0)
				{
					return sheetNode;
				}
			}
			return null;
		}

		void resizeTree(Table treeList)
		{
		}

		/// <summary>
		/// Looks only at workbook nodes. With none collapsed, and also with an empty tree, the
		/// button switches to "collapse all"; a single collapsed book switches it back to "expand
		/// all".
		/// </summary>
		void updateExpandButton()
		{
			int collapsedCount = 0;
			foreach (TableNode node in tree.Nodes)
			{
				if (!node.Expanded)
				{
					collapsedCount++;
				}
			}
			IsExpandedAll = collapsedCount <= 0;
		}

		/// <summary>
		/// Refreshes every sheet's range text from its wrapper; sheets without a wrapper show the
		/// default-range text.
		/// </summary>
		void updateNodesRangeAddress()
		{
			TableNodesList nodes = tree.Nodes;
			if (nodes != null && nodes.Count > 0)
			{
				foreach (TableNode bookNode in nodes)
				{
					foreach (TableNode sheetNode in bookNode.Nodes)
					{
						SheetInfo sheetInfo = sheetNode.Tag as SheetInfo;
						if (sheetInfo != null)
						{
							updateNodeInfo(sheetNode, sheetInfo.Wrapper != null ? sheetInfo.Wrapper.LocalAddressAbsolute : null);
						}
					}
				}
			}
		}

		/// <summary>
		/// On attach it subscribes to range selections from Excel, fills the tree on the first
		/// attach only (hidden while loading), refreshes addresses, activates the focused node's
		/// worksheet and enables selection tracking. On detach it only unsubscribes.
		/// </summary>
		void doParentChanged()
		{
			if (Parent != null)
			{
				treeUpdating = false;
				owner.RangeSelected += onSelectionChanged;
				
				ActionProcess.Instance.UpdateSelection(false, false);
				if (!initialized)
				{
					try
					{
						tree.Visible = false;
						addOpenedWorkbooks();
					}
					finally
					{
						tree.Visible = true;
					}
				}
				updateNodesRangeAddress();

				initialized = true;
				tree.Select();
				activateNodeWorksheet(tree.FocusedNode);
				owner.EnabledSelectionManager(true);
			}
			else
			{
				owner.RangeSelected -= onSelectionChanged;
			}
		}

		/// <summary>
		/// For CopySeveralWizard the setup runs 100 ms later instead of at once.
		/// </summary>
		void onParentChanged(object sender, EventArgs e)
		{
			if (owner is CopySeveralWizard)
			{
				owner.AsyncDispatcher.PostCallback(delegate (object param)
				{
					doParentChanged();
				}, null, 100);
			}
			else
			{
				doParentChanged();
			}
		}

		/// <summary>
		/// Reacts to a selection made in Excel. It is ignored when the tree has no focused node or
		/// when the selection is on a sheet that is not listed. Otherwise the sheet's wrapper is
		/// reset to the selected address and the result goes through setNewRange.
		/// </summary>
		private void onSelectionChanged(Microsoft.Office.Interop.Excel.Range range)
		{
			if (tree.FocusedNode == null)
			{
				return;
			}

			TableNode sheetNode = null;
			ExcelHelper.GetWorkbook(range, (book, sheet) =>
			{
				sheetNode = findSheetNode(book.FullName, sheet.Name);
			});
			if (sheetNode == null)
			{
				return;
			}

			SheetInfo sheetInfo = sheetNode.Tag as SheetInfo;

			sheetInfo.CreateWrapper();
			sheetInfo.Wrapper.Reset(owner.SelectRangeOptions, RangeWrapper.GetRangeAddress(range));
			Microsoft.Office.Interop.Excel.Range selectedRange = null;
			try
			{
				selectedRange = sheetInfo.Wrapper.GetRange();
				setNewRange(selectedRange);
				sheetInfo.Wrapper.Select(false);
			}
			finally
			{
				if (selectedRange != null)
				{
					adxUtils.ReleaseComObject(selectedRange);
				}
				selectedRange = null;
			}
		}

		private void onResize(object sender, EventArgs e)
		{
			resizeTree(tree);
		}

		private void onButtonAddFile_Click(object sender, EventArgs e)
		{
			// The dialog is shown in the system-aware DPI context.
			if (addFileDialog.ShowDialogEx(NativeMethods.DPIAwareAPI.DPIAwarenessContext.DPI_AWARENESS_CONTEXT_SYSTEM_AWARE) == DialogResult.OK)
			{
				tree.BeginLoadNodes();
				try
				{
					List<string> files = new List<string>(addFileDialog.FileNames);
					ProgressForm.Caption = AddinManager.CurrentMessageCaption;
					// Files are read by addClosedWorkbooks under the progress dialog, with the
					// list of chosen paths passed as its data.
					ProgressForm.DialogExecuteThread(addClosedWorkbooks, true, files);
				}
				finally
				{
					tree.EndLoadNodes();
				}
			}
		}

		private void onButtonRemove_Click(object sender, EventArgs e)
		{
			this.removeWorkbookNode(tree.FocusedNode);
		}

		private void onButtonExpandAll_Click(object sender, EventArgs e)
		{
			// treeUpdating keeps per-node expand events from recounting; the button is updated
			// once at the end.
			treeUpdating = true;
			if (!IsExpandedAll)
			{
				tree.ExpandAll();
			}
			else
			{
				tree.CollapseAll();
			}
			treeUpdating = false;
			updateExpandButton();
		}

		private void onCheckBoxSelectColumn_CheckedChanged(object sender, EventArgs e)
		{
			AppOptions.Instance.EnableSelectColumns = (sender as AdxControls.CheckBox).Checked;
		}

		private void onTree_NodeCheckedChanged(object sender, TableCheckedChangedEventArgs e)
		{
			if (headerCheckedChanging)
			{
				return;
			}
			activeNode = e.Node;
			// The ResetColumns work runs 30 ms later rather than inside the check event.
			asyncDispatcher.PostCallback((param) => { nodeChecked(param as TableNode); }, e.Node, 30);
		}

		private void onTree_FocusedNodeChanged(object sender, TableFocusedNodeChangedEventArgs e)
		{
			// Ignores focus changes made by the code itself, which are wrapped in treeUpdating.
			if (treeUpdating)
			{
				return;
			}
			// Exclude is enabled only for a focused workbook node while at least two workbooks are
			// listed.
			buttonRemoveFile.Enabled = (e.Node != null) && (tree.Nodes.Count > 1) && isWorkbookNode(e.Node);
			activeNode = e.Node;
		}

		/// <summary>
		/// F4 on a sheet opens the range dialog. Left collapses the parent book, or the node itself
		/// if it is a book. Right expands the node. Return is swallowed and flagged so that KeyUp
		/// handles it.
		/// </summary>
		private void onTree_KeyDown(object sender, KeyEventArgs e)
		{
			TableNode node = tree.FocusedNode;

			if (node != null)
			{
				if ((e.KeyCode == Keys.F4) && (e.Modifiers == Keys.None))
				{
					if (isWorksheetNode(node))
					{
						showSelectRangeDialog(node);
						e.Handled = true;
					}
				}
				else if (e.KeyCode == Keys.Left)
				{
					if (node.ParentNode != null)
					{
						node.ParentNode.Expanded = false;
					}
					else
					{
						node.Expanded = false;
					}
				}
				else if (e.KeyCode == Keys.Right)
				{
					node.Expanded = true;
				}
				else
				{
					if ((e.KeyCode == Keys.Return))
					{
						handleNextEnterUp = true;
						e.Handled = true;
					}
				}
			}
		}

		private void onTree_KeyUp(object sender, KeyEventArgs e)
		{
			// Reads as (Return and flagged) or Space; Space activates even without the flag. The
			// posted call passes null, so it acts on whichever node is focused 50 ms later.
			if ((e.KeyCode == Keys.Return) && handleNextEnterUp || (e.KeyCode == Keys.Space))
			{
				asyncDispatcher.PostCallback((param) => { activateNode(null); }, null, 50);
				handleNextEnterUp = false;
			}
		}

		private void onTree_NodeExpandedChanged(object sender, TableExpandedChangedEventArgs e)
		{
			if (!treeUpdating)
			{
				updateExpandButton();
			}
		}

		private void onTree_ColumnButtonClick(object sender, TableNodeButtonClickEventArgs e)
		{
			// Both buttons act on the focused node, not on the row of the clicked button; after
			// the range dialog the tree is selected again.
			if (e.Button == buttonAutoExpand)
			{
				autoExpandRange(tree.FocusedNode);
			}
			else
			{
				showSelectRangeDialog(tree.FocusedNode);
				tree.Select();
			}
		}

		private void onTree_NeedShowButtonsForNode(object sender, TableShowButtonsEventArgs e)
		{
			// Range buttons appear only on sheet rows.
			e.Show = (e.Node.Level == 1);
		}

		private void onPanelSecond_Paint(object sender, PaintEventArgs e)
		{
			if (!DesignMode)
			{
				StepsPainter.OnPaint(e);
			}
		}

		private void onTree_HeaderCheckedChanging(object sender, TableCheckedChangingEventArgs e)
		{
			headerCheckedChanging = true;
		}

		private void onTree_HeaderCheckedChanged(object sender, TableCheckedChangedEventArgs e)
		{
			headerCheckedChanging = false;
		}

		private void onTree_NodeClick(object sender, TableNodeClickEventArgs e)
		{
			// e.Node is captured now and activated 50 ms later.
			asyncDispatcher.PostCallback((param) => { activateNode(e.Node); }, null, 50);
		}

		public override bool SelectionManagerEnabled
		{
			get
			{
				return true;
			}
		}

		public override string CaptionBackButton
		{
			get
			{
				return ui.btnBack;
			}
		}

		public override string CaptionNextButton
		{
			get
			{
				return ui.btnNext;
			}
		}

		public override string CaptionCancelButton
		{
			get
			{
				return ui.btnCancel;
			}
		}

		/// <summary>
		/// Only the copy wizard types show a Back button on this tab.
		/// </summary>
		public override bool BackButtonVisible
		{
			get
			{
				switch (owner.WizardType)
				{
					case WizardType.Consolidate:
						return false;

					case WizardType.Combine:
						return false;

					case WizardType.CopySeveral:
					case WizardType.Copy1Several:
					case WizardType.Copy2Several:
					case WizardType.Copy3Several:
					case WizardType.Copy4Several:
						return true;

					default:
						return false;
				}
			}
		}

		public override bool NextButtonVisible
		{
			get
			{
				return true;
			}
		}

		public override bool CancelButtonVisible
		{
			get
			{
				return true;
			}
		}

		public override bool BarVisible
		{
			get
			{
				return true;
			}
		}

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sizes and positions here are 96-DPI designer values; for the listed wizard types the
		/// constructor moves and resizes the tree afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectSheetsTab));
			this.wizardStepControl = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
			this.tree = new ObroVik.AddIns.AdxControls.Table();
			this.tableColumnSheetsName = new ObroVik.AddIns.AdxControls.TableColumn();
			this.tableColumnSheetsRange = new ObroVik.AddIns.AdxControls.TableColumn();
			this.buttonSelectRange = new ObroVik.AddIns.AdxControls.Button();
			this.buttonAutoExpand = new ObroVik.AddIns.AdxControls.Button();
			this.buttonRemoveFile = new ObroVik.AddIns.AdxControls.Button();
			this.buttonAddFile = new ObroVik.AddIns.AdxControls.Button();
			this.addFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.lableTabDescription = new ObroVik.AddIns.AdxControls.Label();
			this.buttonExpandAll = new ObroVik.AddIns.AdxControls.Button();
			this.panelBottom = new ObroVik.AddIns.AdxControls.Panel();
			this.checkBoxSelectColumn = new ObroVik.AddIns.AdxControls.CheckBox();
			this.panelSecond = new ObroVik.AddIns.AdxControls.Panel();
			this.panelBottom.SuspendLayout();
			this.panelSecond.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardStepControl
			// 
			this.wizardStepControl.CaptionSuperToolTipImage = (System.Drawing.Image)AddinImages.Combine_Worksheets_Step_1;
			this.wizardStepControl.CaptionText = "Select worksheets for consolidation";
			this.wizardStepControl.CaptionToolTipVisible = true;
			this.wizardStepControl.Location = new System.Drawing.Point(18, 17);
			this.wizardStepControl.Name = "wizardStepControl";
			this.wizardStepControl.PanelType = ObroVik.AddIns.AdxControls.PanelType.Background;
			this.wizardStepControl.Size = new System.Drawing.Size(570, 28);
			this.wizardStepControl.StepText = "";
			this.wizardStepControl.TabIndex = 0;
			this.wizardStepControl.TabStop = false;
			// 
			// tree
			// 
			this.tree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tree.AutoHeightMaxValue = 0;
			this.tree.CheckNodeOnClick = false;
			this.tree.ColumnHeadersVisible = true;
			this.tree.Columns.Add(this.tableColumnSheetsName);
			this.tree.Columns.Add(this.tableColumnSheetsRange);
			this.tree.EditorBehavior = ObroVik.AddIns.AdxControls.TableEditorBehavior.Default;
			this.tree.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.tree.HeaderCheckState = System.Windows.Forms.CheckState.Unchecked;
			this.tree.HighlightCheckedNode = false;
			this.tree.HighlightedText = null;
			this.tree.Location = new System.Drawing.Point(18, 126);
			this.tree.MultiSelect = false;
			this.tree.Name = "tree";
			this.tree.ShowCheckboxes = true;
			this.tree.ShowTooltips = true;
			this.tree.Size = new System.Drawing.Size(570, 209);
			this.tree.TabIndex = 3;
			this.tree.UseDefaultStyle = true;
			this.tree.HeaderCheckedChanging += new ObroVik.AddIns.AdxControls.TableCheckedChangingEventHandler(this.onTree_HeaderCheckedChanging);
			this.tree.HeaderCheckedChanged += new ObroVik.AddIns.AdxControls.TableCheckedChangedEventHandler(this.onTree_HeaderCheckedChanged);
			this.tree.NodeExpandedChanged += new ObroVik.AddIns.AdxControls.TableExpandedChangedEventHandler(this.onTree_NodeExpandedChanged);
			this.tree.NodeCheckedChanged += new ObroVik.AddIns.AdxControls.TableCheckedChangedEventHandler(this.onTree_NodeCheckedChanged);
			this.tree.FocusedNodeChanged += new ObroVik.AddIns.AdxControls.TableFocusedNodeChangedEventHandler(this.onTree_FocusedNodeChanged);
			this.tree.NodeClick += new ObroVik.AddIns.AdxControls.TableNodeClickEventHandler(this.onTree_NodeClick);
			this.tree.ColumnButtonClick += new ObroVik.AddIns.AdxControls.TableNodeButtonClickEventHandler(this.onTree_ColumnButtonClick);
			this.tree.NeedShowButtonsForNode += new ObroVik.AddIns.AdxControls.TableShowButtonsEventHandler(this.onTree_NeedShowButtonsForNode);
			this.tree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.onTree_KeyDown);
			this.tree.KeyUp += new System.Windows.Forms.KeyEventHandler(this.onTree_KeyUp);
			// 
			// tableColumnSheetsName
			// 
			this.tableColumnSheetsName.AllowHighlightText = true;
			this.tableColumnSheetsName.AllowSort = false;
			this.tableColumnSheetsName.Caption = "Worksheet";
			this.tableColumnSheetsName.Checked = false;
			this.tableColumnSheetsName.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.tableColumnSheetsName.ColumnType = ObroVik.AddIns.AdxControls.TableColumnType.Text;
			this.tableColumnSheetsName.FieldName = "fSheetsName";
			this.tableColumnSheetsName.Fixed = false;
			this.tableColumnSheetsName.FullSizeButtons = false;
			this.tableColumnSheetsName.Image = null;
			this.tableColumnSheetsName.ImageSprite = null;
			this.tableColumnSheetsName.Items = ((System.Collections.Generic.List<object>)(resources.GetObject("tableColumnSheetsName.Items")));
			this.tableColumnSheetsName.MaxPopupItemsCount = 10;
			this.tableColumnSheetsName.MinimumWidth = 5;
			this.tableColumnSheetsName.NullValue = "";
			this.tableColumnSheetsName.ShowHeaderCheckBox = false;
			this.tableColumnSheetsName.SortOrder = System.Windows.Forms.SortOrder.None;
			this.tableColumnSheetsName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tableColumnSheetsName.Visible = true;
			this.tableColumnSheetsName.Width = 316;
			// 
			// tableColumnSheetsRange
			// 
			this.tableColumnSheetsRange.AllowHighlightText = true;
			this.tableColumnSheetsRange.AllowSort = false;
			this.tableColumnSheetsRange.Buttons.Add(this.buttonSelectRange);
			this.tableColumnSheetsRange.Buttons.Add(this.buttonAutoExpand);
			this.tableColumnSheetsRange.Caption = "Range";
			this.tableColumnSheetsRange.Checked = false;
			this.tableColumnSheetsRange.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.tableColumnSheetsRange.ColumnType = ObroVik.AddIns.AdxControls.TableColumnType.Text;
			this.tableColumnSheetsRange.FieldName = "Range";
			this.tableColumnSheetsRange.Fixed = false;
			this.tableColumnSheetsRange.FullSizeButtons = false;
			this.tableColumnSheetsRange.Image = null;
			this.tableColumnSheetsRange.ImageSprite = null;
			this.tableColumnSheetsRange.Items = ((System.Collections.Generic.List<object>)(resources.GetObject("tableColumnSheetsRange.Items")));
			this.tableColumnSheetsRange.MaxPopupItemsCount = 10;
			this.tableColumnSheetsRange.MinimumWidth = 160;
			this.tableColumnSheetsRange.NullValue = "";
			this.tableColumnSheetsRange.ShowHeaderCheckBox = false;
			this.tableColumnSheetsRange.SortOrder = System.Windows.Forms.SortOrder.None;
			this.tableColumnSheetsRange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.tableColumnSheetsRange.Visible = true;
			this.tableColumnSheetsRange.Width = 160;
			// 
			// buttonSelectRange
			// 
			this.buttonSelectRange.Badge = -1;
			this.buttonSelectRange.BadgeImage = null;
			this.buttonSelectRange.BadgePaddings = new System.Windows.Forms.Padding(0);
			this.buttonSelectRange.ButtonType = ObroVik.AddIns.AdxControls.ButtonType.Standard;
			this.buttonSelectRange.DisabledBadgeImage = null;
			this.buttonSelectRange.DisabledImage = null;
			this.buttonSelectRange.DisabledImageSprite = null;
			this.buttonSelectRange.DisableTableStyle = false;
			this.buttonSelectRange.Image = null;
			this.buttonSelectRange.ImageSprite = null;
			this.buttonSelectRange.Location = new System.Drawing.Point(0, 0);
			this.buttonSelectRange.Name = "buttonSelectRange";
			this.buttonSelectRange.Size = new System.Drawing.Size(24, 24);
			this.buttonSelectRange.TabIndex = 0;
			this.buttonSelectRange.Text = null;
			this.buttonSelectRange.UseVisualStyleBackColor = true;
			this.buttonSelectRange.WithArrow = false;
			// 
			// buttonAutoExpand
			// 
			this.buttonAutoExpand.Badge = -1;
			this.buttonAutoExpand.BadgeImage = null;
			this.buttonAutoExpand.BadgePaddings = new System.Windows.Forms.Padding(0);
			this.buttonAutoExpand.ButtonType = ObroVik.AddIns.AdxControls.ButtonType.Standard;
			this.buttonAutoExpand.DisabledBadgeImage = null;
			this.buttonAutoExpand.DisabledImage = null;
			this.buttonAutoExpand.DisabledImageSprite = null;
			this.buttonAutoExpand.DisableTableStyle = false;
			this.buttonAutoExpand.Image = null;
			this.buttonAutoExpand.ImageSprite = null;
			this.buttonAutoExpand.Location = new System.Drawing.Point(0, 0);
			this.buttonAutoExpand.Name = "buttonExpand";
			this.buttonAutoExpand.Size = new System.Drawing.Size(24, 24);
			this.buttonAutoExpand.TabIndex = 0;
			this.buttonAutoExpand.UseVisualStyleBackColor = true;
			this.buttonAutoExpand.WithArrow = false;
			// 
			// buttonRemoveFile
			// 
			this.buttonRemoveFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonRemoveFile.Badge = -1;
			this.buttonRemoveFile.BadgeImage = null;
			this.buttonRemoveFile.BadgePaddings = new System.Windows.Forms.Padding(0);
			this.buttonRemoveFile.ButtonType = ObroVik.AddIns.AdxControls.ButtonType.Standard;
			this.buttonRemoveFile.DisabledBadgeImage = null;
			this.buttonRemoveFile.DisabledImage = null;
			this.buttonRemoveFile.DisabledImageSprite = null;
			this.buttonRemoveFile.DisableTableStyle = false;
			this.buttonRemoveFile.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buttonRemoveFile.Image = null;
			this.buttonRemoveFile.ImageSprite = null;
			this.buttonRemoveFile.Location = new System.Drawing.Point(126, 350);
			this.buttonRemoveFile.Name = "buttonRemoveFile";
			this.buttonRemoveFile.Size = new System.Drawing.Size(84, 24);
			this.buttonRemoveFile.TabIndex = 5;
			this.buttonRemoveFile.Text = "Exclude";
			this.buttonRemoveFile.WithArrow = false;
			this.buttonRemoveFile.Click += new System.EventHandler(this.onButtonRemove_Click);
			// 
			// buttonAddFile
			// 
			this.buttonAddFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonAddFile.Badge = -1;
			this.buttonAddFile.BadgeImage = null;
			this.buttonAddFile.BadgePaddings = new System.Windows.Forms.Padding(0);
			this.buttonAddFile.ButtonType = ObroVik.AddIns.AdxControls.ButtonType.Standard;
			this.buttonAddFile.DisabledBadgeImage = null;
			this.buttonAddFile.DisabledImage = null;
			this.buttonAddFile.DisabledImageSprite = null;
			this.buttonAddFile.DisableTableStyle = false;
			this.buttonAddFile.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buttonAddFile.Image = null;
			this.buttonAddFile.ImageSprite = null;
			this.buttonAddFile.Location = new System.Drawing.Point(216, 350);
			this.buttonAddFile.Name = "buttonAddFile";
			this.buttonAddFile.Size = new System.Drawing.Size(96, 24);
			this.buttonAddFile.TabIndex = 6;
			this.buttonAddFile.Text = "Add &files...";
			this.buttonAddFile.WithArrow = false;
			this.buttonAddFile.Click += new System.EventHandler(this.onButtonAddFile_Click);
			// 
			// addFileDialog
			// 
			this.addFileDialog.AutoUpgradeEnabled = false;
			this.addFileDialog.Filter = "Excel files|*.xlsx;*.xlsm;*.xlsb;*.xls;*.csv|Excel 2007-2016 Workbook (*.xlsx;*.xlsm;*.xlsb)|*.xlsx;*.xlsm;*.xlsb|Excel 97-2003 Workbook (*.xls)|*.xls";
			this.addFileDialog.Multiselect = true;
			this.addFileDialog.Title = "Select files";
			// 
			// lableTabDescription
			// 
			this.lableTabDescription.AutoSize = true;
			this.lableTabDescription.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.lableTabDescription.LabelType = ObroVik.AddIns.AdxControls.LabelType.Hint;
			this.lableTabDescription.Location = new System.Drawing.Point(18, 70);
			this.lableTabDescription.Name = "lableTabDescription";
			this.lableTabDescription.Size = new System.Drawing.Size(500, 15);
			this.lableTabDescription.TabIndex = 1;
			this.lableTabDescription.Text = "The add-in will process only visible rows if your tables contain filtered, grouped, or hidden data";
			// 
			// buttonExpandAll
			// 
			this.buttonExpandAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonExpandAll.Badge = -1;
			this.buttonExpandAll.BadgeImage = null;
			this.buttonExpandAll.BadgePaddings = new System.Windows.Forms.Padding(0);
			this.buttonExpandAll.ButtonType = ObroVik.AddIns.AdxControls.ButtonType.Standard;
			this.buttonExpandAll.DisabledBadgeImage = null;
			this.buttonExpandAll.DisabledImage = null;
			this.buttonExpandAll.DisabledImageSprite = null;
			this.buttonExpandAll.DisableTableStyle = false;
			this.buttonExpandAll.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.buttonExpandAll.Image = null;
			this.buttonExpandAll.ImageSprite = null;
			this.buttonExpandAll.Location = new System.Drawing.Point(18, 350);
			this.buttonExpandAll.Name = "buttonExpandAll";
			this.buttonExpandAll.Size = new System.Drawing.Size(96, 24);
			this.buttonExpandAll.TabIndex = 4;
			this.buttonExpandAll.Text = "Expand all";
			this.buttonExpandAll.WithArrow = false;
			this.buttonExpandAll.Click += new System.EventHandler(this.onButtonExpandAll_Click);
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.checkBoxSelectColumn);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 390);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.PanelType = ObroVik.AddIns.AdxControls.PanelType.Background;
			this.panelBottom.Size = new System.Drawing.Size(606, 36);
			this.panelBottom.TabIndex = 1;
			// 
			// checkBoxSelectColumn
			// 
			this.checkBoxSelectColumn.AutoSize = true;
			this.checkBoxSelectColumn.Location = new System.Drawing.Point(18, 2);
			this.checkBoxSelectColumn.Name = "checkBoxSelectColumn";
			this.checkBoxSelectColumn.Size = new System.Drawing.Size(188, 19);
			this.checkBoxSelectColumn.TabIndex = 0;
			this.checkBoxSelectColumn.Text = "Select columns on the next step";
			this.checkBoxSelectColumn.UseDefaultStyle = true;
			this.checkBoxSelectColumn.CheckedChanged += new System.EventHandler(this.onCheckBoxSelectColumn_CheckedChanged);
			// 
			// panelSecond
			// 
			this.panelSecond.Controls.Add(this.buttonExpandAll);
			this.panelSecond.Controls.Add(this.buttonRemoveFile);
			this.panelSecond.Controls.Add(this.buttonAddFile);
			this.panelSecond.Controls.Add(this.tree);
			this.panelSecond.Controls.Add(this.wizardStepControl);
			this.panelSecond.Controls.Add(this.lableTabDescription);
			this.panelSecond.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelSecond.Location = new System.Drawing.Point(0, 0);
			this.panelSecond.Name = "panelSecond";
			this.panelSecond.PanelType = ObroVik.AddIns.AdxControls.PanelType.Background;
			this.panelSecond.Size = new System.Drawing.Size(606, 390);
			this.panelSecond.TabIndex = 0;
			this.panelSecond.Paint += new System.Windows.Forms.PaintEventHandler(this.onPanelSecond_Paint);
			// 
			// SelectSheetsTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelSecond);
			this.Controls.Add(this.panelBottom);
			this.Name = "SelectSheetsTab";
			this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this.Resize += new System.EventHandler(this.onResize);
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.panelSecond.ResumeLayout(false);
			this.panelSecond.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		internal ObroVik.AddIns.AdxControls.Table tree;
		private ObroVik.AddIns.AdxControls.TableColumn tableColumnSheetsName;
		private ObroVik.AddIns.AdxControls.TableColumn tableColumnSheetsRange;
		private ObroVik.AddIns.AdxControls.Button buttonRemoveFile;
		private ObroVik.AddIns.AdxControls.Button buttonAddFile;
		private System.Windows.Forms.OpenFileDialog addFileDialog;
		private ObroVik.AddIns.AdxControls.Label lableTabDescription;
		internal ObroVik.AddIns.Templates.CustomControls.WizardStepControl wizardStepControl;
		private ObroVik.AddIns.AdxControls.Button buttonExpandAll;
		private ObroVik.AddIns.AdxControls.CheckBox checkBoxSelectColumn;
		private ObroVik.AddIns.AdxControls.Panel panelBottom;
		private ObroVik.AddIns.AdxControls.Panel panelSecond;
		/// <summary>
		/// The select-range button is added to the range column before the auto-expand button,
		/// which makes it Buttons[0] in applyLanguage.
		/// </summary>
		private ObroVik.AddIns.AdxControls.Button buttonSelectRange;
		private ObroVik.AddIns.AdxControls.Button buttonAutoExpand;
	}
}
