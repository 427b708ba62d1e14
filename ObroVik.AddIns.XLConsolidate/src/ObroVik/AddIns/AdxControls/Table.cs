/*
 * Shows a tree of TableNode rows in a ListView in details view. Each node keeps its cell values by
 * column index, and every change to a node or a node list calls back into Table. Table then lists
 * the visible rows again, or updates one row, unless a BeginLoadNodes/EndLoadNodes batch is open.
 * The syncing flag keeps the ListView's own check and selection events from being written back
 * into the nodes while Table sets those items itself. Column buttons are placed on the table's
 * parent, lined up with the focused row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.Styles;

namespace ObroVik.AddIns.AdxControls
{
  public enum TableColumnType { Text, TextBox }
  public enum TableEditorBehavior { Default, None }

  public class TableNodeEventArgs : EventArgs
  {
    public TableNodeEventArgs(TableNode node) { Node = node; }
    public TableNode Node { get; private set; }
  }
  public class TableCheckedChangedEventArgs : TableNodeEventArgs { public TableCheckedChangedEventArgs(TableNode node) : base(node) { } }
  public class TableCheckedChangingEventArgs : TableNodeEventArgs
  {
    public TableCheckedChangingEventArgs(TableNode node) : base(node) { }
    public bool Cancel { get; set; }
  }
  public class TableExpandedChangedEventArgs : TableNodeEventArgs { public TableExpandedChangedEventArgs(TableNode node) : base(node) { } }
  public class TableFocusedNodeChangedEventArgs : TableNodeEventArgs { public TableFocusedNodeChangedEventArgs(TableNode node) : base(node) { } }
  public class TableNodeClickEventArgs : TableNodeEventArgs { public TableNodeClickEventArgs(TableNode node) : base(node) { } }
  public class TableNodeButtonClickEventArgs : TableNodeEventArgs
  {
    public TableNodeButtonClickEventArgs(TableNode node, Button button) : base(node) { Button = button; }
    public Button Button { get; private set; }
  }
  public class TableShowButtonsEventArgs : TableNodeEventArgs
  {
    /// <summary>
    /// Show starts true, so without a NeedShowButtonsForNode handler the buttons always show for
    /// the focused row.
    /// </summary>
    public TableShowButtonsEventArgs(TableNode node) : base(node) { Show = true; }
    public bool Show { get; set; }
  }

  public delegate void TableCheckedChangedEventHandler(object sender, TableCheckedChangedEventArgs e);
  public delegate void TableCheckedChangingEventHandler(object sender, TableCheckedChangingEventArgs e);
  public delegate void TableExpandedChangedEventHandler(object sender, TableExpandedChangedEventArgs e);
  public delegate void TableFocusedNodeChangedEventHandler(object sender, TableFocusedNodeChangedEventArgs e);
  public delegate void TableNodeClickEventHandler(object sender, TableNodeClickEventArgs e);
  public delegate void TableNodeButtonClickEventHandler(object sender, TableNodeButtonClickEventArgs e);
  public delegate void TableShowButtonsEventHandler(object sender, TableShowButtonsEventArgs e);

  /// <summary>
  /// A column of a Table: its header caption, width and the buttons shown at the right end of its
  /// cell in the focused row.
  /// </summary>
  [ToolboxItem(false)]
  public class TableColumn : ColumnHeader
  {
    /// <summary>
    /// Keeps the full ContentAlignment, because the base header stores only the horizontal part.
    /// </summary>
    private ContentAlignment textAlign = ContentAlignment.MiddleLeft;

    public TableColumn()
    {
      Buttons = new List<Button>();
      Visible = true;
    }

    public string Caption { get { return Text; } set { Text = value; } }
    public List<Button> Buttons { get; private set; }
    public bool AllowHighlightText { get; set; }
    public bool AllowSort { get; set; }
    public bool Checked { get; set; }
    public CheckState CheckState { get; set; }
    public TableColumnType ColumnType { get; set; }
    public string FieldName { get; set; }
    public bool Fixed { get; set; }
    public bool FullSizeButtons { get; set; }
    public Image Image { get; set; }
    public SpriteSet ImageSprite { get; set; }
    public List<object> Items { get; set; }
    public int MaxPopupItemsCount { get; set; }
    public int MinimumWidth { get; set; }
    public object NullValue { get; set; }
    public bool ShowHeaderCheckBox { get; set; }
    public SortOrder SortOrder { get; set; }
    public bool Visible { get; set; }

    public new ContentAlignment TextAlign
    {
      get { return textAlign; }
      set
      {
        textAlign = value;
        // Only the horizontal part reaches the header: MiddleRight gives Right, BottomCenter gives
        // Center, and any left value gives Left.
        base.TextAlign = (value & (ContentAlignment.TopRight | ContentAlignment.MiddleRight | ContentAlignment.BottomRight)) != 0 ? HorizontalAlignment.Right
          : (value & (ContentAlignment.TopCenter | ContentAlignment.MiddleCenter | ContentAlignment.BottomCenter)) != 0 ? HorizontalAlignment.Center
          : HorizontalAlignment.Left;
      }
    }
  }

  /// <summary>
  /// A row of a Table with its cell values, its check mark and its child rows.
  /// </summary>
  public class TableNode
  {
    private readonly List<object> values = new List<object>();
    private bool isChecked;
    /// <summary>
    /// Nodes start expanded, so new children are listed until their parent is folded.
    /// </summary>
    private bool expanded = true;

    internal TableNode(TableNodesList owner, object[] values)
    {
      Owner = owner;
      this.values.AddRange(values);
      // The child list shares the owner's table and has this node as its parent, which is how
      // Level and ParentNode find their way up.
      Nodes = new TableNodesList(owner.Table, this);
    }

    internal TableNodesList Owner { get; set; }
    internal Table Table { get { return Owner.Table; } }
    public TableNodesList Nodes { get; private set; }
    public TableNode ParentNode { get { return Owner.Parent; } }
    /// <summary>
    /// A top row is level 0, its child level 1 and a grandchild level 2; cellText indents four
    /// spaces per level.
    /// </summary>
    public int Level { get { return ParentNode == null ? 0 : ParentNode.Level + 1; } }
    public object Tag { get; set; }

    /// <summary>
    /// Checking a node checks or clears all its children; a child's change leaves its parent
    /// checked while any of its children is.
    /// </summary>
    public bool Checked
    {
      get { return isChecked; }
      set
      {
        // An unchanged value returns here, so no event is raised and no ancestor is recomputed.
        if (isChecked == value) return;
        // Sets the whole subtree through the field, so no event is raised for each child.
        setChecked(value);
        // Each ancestor is set to whether any of its children is checked. If a parent's children
        // are A and B, checking A checks the parent. Clearing A while B is clear clears the
        // parent.
        for (TableNode parent = ParentNode; parent != null; parent = parent.ParentNode)
        {
          bool any = false;
          foreach (TableNode child in parent.Nodes) any |= child.isChecked;
          parent.isChecked = any;
        }
        // One event for the changed node, after syncChecks has copied every node's state,
        // ancestors and descendants included, to the rows.
        Table.OnNodeCheckedChanged(this);
      }
    }

    private void setChecked(bool value)
    {
      isChecked = value;
      foreach (TableNode child in Nodes) child.setChecked(value);
    }

    public bool Expanded
    {
      get { return expanded; }
      set
      {
        if (expanded == value) return;
        expanded = value;
        Table.OnNodeExpandedChanged(this);
      }
    }

    public bool Focused
    {
      get { return Table.FocusedNode == this; }
      // Setting false does nothing; focus moves only by focusing another node.
      set { if (value) Table.FocusedNode = this; }
    }

    public void ExpandAll()
    {
      // Each Expanded change rebuilds the rows unless a load batch is open, which Table.ExpandAll
      // opens around this call.
      Expanded = true;
      foreach (TableNode child in Nodes) child.ExpandAll();
    }

    public object GetValue(TableColumn column)
    {
      // Index is the column's position in the list view, or -1 for a column in none; a missing or
      // short value gives null, and the cell then shows NullValue.
      int index = column.Index;
      return index >= 0 && index < values.Count ? values[index] : null;
    }

    public void SetValue(TableColumn column, object value)
    {
      int index = column.Index;
      // A column in no list view is ignored, with no event.
      if (index < 0) return;
      while (values.Count <= index) values.Add(null);
      values[index] = value;
      // Updates only this row's texts rather than rebuilding.
      Table.OnNodeValueChanged(this);
    }
  }

  /// <summary>
  /// The rows of a Table or the child rows of a node.
  /// </summary>
  public class TableNodesList : IEnumerable<TableNode>
  {
    private readonly List<TableNode> nodes = new List<TableNode>();

    internal TableNodesList(Table table, TableNode parent)
    {
      Table = table;
      Parent = parent;
    }

    internal Table Table { get; private set; }
    internal TableNode Parent { get; private set; }
    public int Count { get { return nodes.Count; } }
    public TableNode this[int index] { get { return nodes[index]; } }

    /// <summary>
    /// Adds a row whose cells take the values in column order.
    /// </summary>
    public TableNode Add(params object[] values)
    {
      // Add(null) passes a null array, which becomes a single null cell.
      var node = new TableNode(this, values ?? new object[] { null });
      nodes.Add(node);
      // The table lists its rows again unless a load batch is open.
      Table.OnNodesChanged();
      return node;
    }

    /// <summary>
    /// Adds a row, checked or not, whose cells take the values in column order.
    /// </summary>
    public TableNode Add(bool isChecked, params object[] values)
    {
      var node = Add(values);
      // A new node is unchecked, so false returns early with no event; true raises
      // NodeCheckedChanged and updates the ancestors.
      node.Checked = isChecked;
      return node;
    }

    public void Remove(TableNode node)
    {
      // The table is told only when the node was actually in this list.
      if (nodes.Remove(node)) Table.OnNodesChanged();
    }

    public void Clear()
    {
      nodes.Clear();
      // Notifies even when the list was already empty.
      Table.OnNodesChanged();
    }

    public IEnumerator<TableNode> GetEnumerator() { return nodes.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return nodes.GetEnumerator(); }
  }

  /// <summary>
  /// A tree of rows with check boxes shown as a ListView in details view: a parent row shows a
  /// +/- sign that folds its children, and the focused row shows its columns' buttons.
  /// </summary>
  [ToolboxItem(false)]
  public class Table : ListView
  {
    /// <summary>
    /// Depth of open BeginLoadNodes calls; while above zero, rebuild, syncChecks, row text updates
    /// and placeButtons are skipped.
    /// </summary>
    private int loading;
    /// <summary>
    /// True while the table sets item checks or selection itself, so OnItemChecked and
    /// OnSelectedIndexChanged do not feed them back.
    /// </summary>
    private bool syncing;
    private TableNode focusedNode;
    /// <summary>
    /// Every button ever placed, so each one is hooked to Click only once and all are hidden before
    /// each placement.
    /// </summary>
    private readonly List<Button> shownButtons = new List<Button>();

    public Table()
    {
      View = View.Details;
      FullRowSelect = true;
      HideSelection = false;
      MultiSelect = false;
      CheckBoxes = true;
      Font = AdxStyle.Font;
      // The top list has no parent node, so top rows are at level 0.
      Nodes = new TableNodesList(this, null);
    }

    public event TableCheckedChangingEventHandler HeaderCheckedChanging;
    public event TableCheckedChangedEventHandler HeaderCheckedChanged;
    public event TableCheckedChangedEventHandler NodeCheckedChanged;
    public event TableExpandedChangedEventHandler NodeExpandedChanged;
    public event TableFocusedNodeChangedEventHandler FocusedNodeChanged;
    public event TableNodeClickEventHandler NodeClick;
    public event TableNodeButtonClickEventHandler ColumnButtonClick;
    public event TableShowButtonsEventHandler NeedShowButtonsForNode;

    public TableNodesList Nodes { get; private set; }
    public int AutoHeightMaxValue { get; set; }
    public bool CheckNodeOnClick { get; set; }
    public TableEditorBehavior EditorBehavior { get; set; }
    public CheckState HeaderCheckState { get; set; }
    public bool HighlightCheckedNode { get; set; }
    public string HighlightedText { get; set; }
    public bool UseDefaultStyle { get; set; }
    public bool ShowCheckboxes { get { return CheckBoxes; } set { CheckBoxes = value; } }
    public bool ShowTooltips { get { return ShowItemToolTips; } set { ShowItemToolTips = value; } }

    public bool ColumnHeadersVisible
    {
      get { return HeaderStyle != ColumnHeaderStyle.None; }
      // True picks Nonclickable headers.
      set { HeaderStyle = value ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None; }
    }

    public int CheckedNodesCount
    {
      get
      {
        int count = 0;
        // Counts nodes at all levels, folded ones included.
        foreach (TableNode node in allNodes(Nodes)) if (node.Checked) count++;
        return count;
      }
    }

    public TableNode FocusedNode
    {
      get { return focusedNode; }
      set
      {
        // Expands every ancestor so the node gets a row; each expansion rebuilds unless a load
        // batch is open.
        if (value != null)
          for (TableNode parent = value.ParentNode; parent != null; parent = parent.ParentNode)
            parent.Expanded = true;
        setFocusedNode(value, true);
      }
    }

    /// <summary>
    /// Changes made between BeginLoadNodes and EndLoadNodes are shown once, at the end.
    /// </summary>
    public void BeginLoadNodes() { loading++; }

    public void EndLoadNodes()
    {
      // Extra EndLoadNodes calls never take the depth below zero. After two Begins, the first End
      // leaves depth 1 and does nothing; the second End rebuilds.
      if (loading > 0) loading--;
      if (loading == 0) rebuild();
    }

    public void ExpandAll()
    {
      BeginLoadNodes();
      foreach (TableNode node in Nodes) node.ExpandAll();
      EndLoadNodes();
    }

    public void CollapseAll()
    {
      BeginLoadNodes();
      foreach (TableNode node in allNodes(Nodes)) node.Expanded = false;
      // Folded children lose their rows, so focus goes to the parent. If that parent is also
      // hidden, rebuild at EndLoadNodes walks further up.
      if (focusedNode != null && focusedNode.ParentNode != null) setFocusedNode(focusedNode.ParentNode, true);
      EndLoadNodes();
    }

    internal void OnNodesChanged()
    {
      // Focus on a node no longer anywhere in the tree, such as a removed one, is cleared without
      // touching the selection.
      if (focusedNode != null && !contains(Nodes, focusedNode)) setFocusedNode(null, false);
      if (loading == 0) rebuild();
    }

    internal void OnNodeValueChanged(TableNode node)
    {
      if (loading > 0) return;
      ListViewItem item = findItem(node);
      // A node inside a folded parent has no row and needs no update.
      if (item == null) return;
      for (int i = 0; i < Columns.Count; i++)
        item.SubItems[i].Text = cellText(node, i);
      placeButtons();
    }

    internal void OnNodeCheckedChanged(TableNode node)
    {
      // One change can alter ancestors and descendants, so every row's check is copied from its
      // node.
      syncChecks();
      if (NodeCheckedChanged != null) NodeCheckedChanged(this, new TableCheckedChangedEventArgs(node));
    }

    internal void OnNodeExpandedChanged(TableNode node)
    {
      if (loading == 0) rebuild();
      if (NodeExpandedChanged != null) NodeExpandedChanged(this, new TableExpandedChangedEventArgs(node));
    }

    private void setFocusedNode(TableNode node, bool select)
    {
      // Compared before assigning, so FocusedNodeChanged fires only on a real change.
      bool changed = focusedNode != node;
      focusedNode = node;
      // During a load batch only the field changes; rebuild at EndLoadNodes selects the row.
      if (select && loading == 0)
      {
        ListViewItem item = findItem(node);
        // Clearing and setting the selection would otherwise re-enter setFocusedNode through
        // OnSelectedIndexChanged.
        syncing = true;
        try
        {
          SelectedItems.Clear();
          if (item != null)
          {
            item.Selected = true;
            item.Focused = true;
            item.EnsureVisible();
          }
        }
        finally { syncing = false; }
      }
      // Runs on every call, so the buttons follow the focused row even when focus did not change.
      placeButtons();
      if (changed && FocusedNodeChanged != null) FocusedNodeChanged(this, new TableFocusedNodeChangedEventArgs(node));
    }

    /// <summary>
    /// Lists the visible rows again: every top row, and the children of the expanded ones.
    /// </summary>
    private void rebuild()
    {
      syncing = true;
      BeginUpdate();
      try
      {
        Items.Clear();
        addItems(Nodes);
      }
      finally
      {
        EndUpdate();
        syncing = false;
      }
      TableNode node = focusedNode;
      while (node != null && findItem(node) == null) node = node.ParentNode;
      setFocusedNode(node, true);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      // The last column can only be sized to the client width once the handle exists.
      fillLastColumn();
    }

    private void addItems(TableNodesList nodes)
    {
      foreach (TableNode node in nodes)
      {
        // The Tag links the row back to its node for findItem, check and click handling.
        var item = new ListViewItem(cellText(node, 0)) { Tag = node, Checked = node.Checked };
        for (int i = 1; i < Columns.Count; i++) item.SubItems.Add(cellText(node, i));
        Items.Add(item);
        // Rows come depth first, and only under expanded nodes.
        if (node.Expanded) addItems(node.Nodes);
      }
    }

    private string cellText(TableNode node, int column)
    {
      // The cell falls back to the column's NullValue, then to an empty string.
      object value = column < Columns.Count ? node.GetValue((TableColumn)Columns[column]) : null;
      if (value == null && column < Columns.Count) value = ((TableColumn)Columns[column]).NullValue;
      string text = value != null ? value.ToString() : string.Empty;
      if (column > 0) return text;
      // For a folded level-2 parent with text A this gives eight spaces, then "+ A". A leaf gets
      // three spaces, so its text lines up with its siblings'.
      string sign = node.Nodes.Count > 0 ? (node.Expanded ? "- " : "+ ") : "   ";
      return new string(' ', node.Level * 4) + sign + text;
    }

    private void syncChecks()
    {
      // Skipped during a load, since rebuild copies every check at EndLoadNodes.
      if (loading > 0) return;
      syncing = true;
      try
      {
        foreach (ListViewItem item in Items)
        {
          bool value = ((TableNode)item.Tag).Checked;
          // Only differing rows are set, each raising OnItemChecked, which syncing blocks.
          if (item.Checked != value) item.Checked = value;
        }
      }
      finally { syncing = false; }
    }

    private ListViewItem findItem(TableNode node)
    {
      if (node == null) return null;
      // Linear search, so a row lookup costs one pass over all listed rows.
      foreach (ListViewItem item in Items)
        if (item.Tag == node) return item;
      return null;
    }

    private static bool contains(TableNodesList nodes, TableNode node)
    {
      foreach (TableNode child in nodes)
        if (child == node || contains(child.Nodes, node)) return true;
      return false;
    }

    /// <summary>
    /// Walks all nodes depth first in order, including those under folded parents.
    /// </summary>
    private static IEnumerable<TableNode> allNodes(TableNodesList nodes)
    {
      foreach (TableNode node in nodes)
      {
        yield return node;
        foreach (TableNode child in allNodes(node.Nodes)) yield return child;
      }
    }

    /// <summary>
    /// Puts the buttons of every column at the right end of that column's cell in the focused row,
    /// when NeedShowButtonsForNode lets them show for it. The buttons lie on the table's parent,
    /// over the table, since a list view draws its rows above its own child controls.
    /// </summary>
    private void placeButtons()
    {
      if (loading > 0) return;
      // Every placed button is hidden first, so a return below leaves none showing.
      foreach (Button button in shownButtons) button.Visible = false;
      ListViewItem item = findItem(focusedNode);
      if (item == null || Parent == null || !Visible || !IsHandleCreated) return;
      Rectangle row = item.Bounds;
      // A focused row scrolled out of the client area shows no buttons.
      if (row.Bottom <= 0 || row.Top >= ClientSize.Height) return;
      int left = 0;
      foreach (TableColumn column in Columns)
      {
        // Column right edges add up in Columns order: widths 100 and 150 give edges at 100 and
        // 250.
        int right = left + column.Width;
        left = right;
        if (column.Buttons.Count == 0) continue;
        var e = new TableShowButtonsEventArgs(focusedNode);
        // Asked once for each column that has buttons.
        if (NeedShowButtonsForNode != null) NeedShowButtonsForNode(this, e);
        if (!e.Show) continue;
        // The row's right edge for this column is mapped from table coordinates to the parent's.
        // Because row.Left turns negative when scrolled sideways, the edge follows the scroll.
        Point origin = Parent.PointToClient(PointToScreen(new Point(row.Left + right, row.Top)));
        int x = origin.X;
        // Buttons are square, the row's height, laid from right to left. With height 18 and an
        // edge at x 200, Buttons[1] spans 182 to 200 and Buttons[0] spans 164 to 182.
        for (int i = column.Buttons.Count - 1; i >= 0; i--)
        {
          Button button = column.Buttons[i];
          if (!shownButtons.Contains(button))
          {
            shownButtons.Add(button);
            // Kept out of the tab order and hooked once, when the button is first seen.
            button.TabStop = false;
            button.Click += onColumnButtonClick;
          }
          // Moved onto the table's parent, where it can be drawn over the rows.
          if (button.Parent != Parent) Parent.Controls.Add(button);
          button.SetBounds(x - row.Height, origin.Y, row.Height, row.Height);
          x -= row.Height;
          button.Visible = true;
          button.BringToFront();
        }
      }
    }

    /// <summary>
    /// Mono loses the column headers when a shown list is hidden and shown again; setting the
    /// header style anew brings them back.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (Visible && HeaderStyle != ColumnHeaderStyle.None)
      {
        ColumnHeaderStyle style = HeaderStyle;
        HeaderStyle = ColumnHeaderStyle.None;
        HeaderStyle = style;
      }
      placeButtons();
    }

    protected override void OnLocationChanged(EventArgs e)
    {
      base.OnLocationChanged(e);
      placeButtons();
    }

    private void onColumnButtonClick(object sender, EventArgs e)
    {
      var button = (Button)sender;
      // A click while no node is focused is dropped; the arguments carry the node focused at click
      // time.
      if (ColumnButtonClick != null && focusedNode != null)
        ColumnButtonClick(this, new TableNodeButtonClickEventArgs(focusedNode, button));
    }

    protected override void OnItemChecked(ItemCheckedEventArgs e)
    {
      base.OnItemChecked(e);
      // Only the user's own check clicks reach the node; the node then cascades, syncs the rows
      // and raises NodeCheckedChanged.
      if (syncing || loading > 0) return;
      var node = e.Item.Tag as TableNode;
      if (node != null) node.Checked = e.Item.Checked;
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      // An empty selection leaves focus where it was; select is false because the row is already
      // selected.
      if (syncing || SelectedItems.Count == 0) return;
      setFocusedNode(SelectedItems[0].Tag as TableNode, false);
    }

    /// <summary>
    /// A click on the +/- sign folds or unfolds the row; any click on a row raises NodeClick.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
      base.OnMouseClick(e);
      ListViewItem item = GetItemAt(e.X, e.Y);
      if (item == null) return;
      var node = (TableNode)item.Tag;
      Rectangle label = item.GetBounds(ItemBoundsPortion.Label);
      // The sign's hit area runs from the label's left edge across the indent and the width of "-
      // ".
      int signRight = label.Left + TextRenderer.MeasureText(new string(' ', node.Level * 4) + "- ", Font).Width;
      if (node.Nodes.Count > 0 && e.X < signRight)
        node.Expanded = !node.Expanded;
      // Raised for every row click, toggles included, after any fold.
      if (NodeClick != null) NodeClick(this, new TableNodeClickEventArgs(node));
    }

    protected override void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
    {
      base.OnColumnWidthChanged(e);
      placeButtons();
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      // The column is resized before the buttons are placed, so they use the new width.
      fillLastColumn();
      placeButtons();
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
      placeButtons();
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      placeButtons();
    }

    /// <summary>
    /// Scrolling moves the rows under the buttons, so they are placed again (Mono scrolls with
    /// child scroll bars, Windows with scroll messages).
    /// </summary>
    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      var bar = e.Control as ScrollBar;
      // Each scroll bar added to the table is hooked once, when it is added.
      if (bar != null) bar.ValueChanged += (s, a) => placeButtons();
    }

    protected override void WndProc(ref Message m)
    {
      base.WndProc(ref m);
      // Runs after the base handles the horizontal or vertical scroll message, so the buttons use
      // the new scroll position.
      if (m.Msg == 0x114 || m.Msg == 0x115) placeButtons();
    }

    /// <summary>
    /// The last column takes the width left over, never less than its MinimumWidth.
    /// </summary>
    private void fillLastColumn()
    {
      if (Columns.Count == 0) return;
      int used = 0;
      for (int i = 0; i < Columns.Count - 1; i++) used += Columns[i].Width;
      var last = (TableColumn)Columns[Columns.Count - 1];
      // Room for a vertical scroll bar is always kept. With client width 500, earlier columns of
      // 150 and 100, and a bar of 17, this gives 233.
      int width = ClientSize.Width - used - SystemInformation.VerticalScrollBarWidth;
      // A negative or small result is raised to MinimumWidth, and never below 20.
      last.Width = Math.Max(Math.Max(width, last.MinimumWidth), 20);
    }
  }
}
