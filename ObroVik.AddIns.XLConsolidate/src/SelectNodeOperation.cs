/*
 * Tree-list visitor that focuses each second-level node whose first value equals sheetName and
 * whose parent's value has file name bookName. When checkNode is set, it also checks that node.
 * Both comparisons are exact and case-sensitive.
 */
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using System.IO;

namespace ObroVik.AddIns.XLConsolidate
{
    public class SelectNodeOperation : TreeListOperation
    {
        public bool checkNode;

        public string bookName = string.Empty;
        public string sheetName = string.Empty;

        public SelectNodeOperation() { }

        public override void Execute(TreeListNode node)
        {
            if (node.Level == 1 && node.GetValue(0).ToString() == sheetName
                && Path.GetFileName(node.ParentNode.GetValue(0).ToString()) == bookName)
            {
                node.TreeList.FocusedNode = node;
                if (checkNode)
                    node.Checked = true;
            }
        }
    }
}
