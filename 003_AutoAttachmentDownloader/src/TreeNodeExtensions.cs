/*
 * Moves a TreeNode one place among its siblings, working on the parent's Nodes or, for a top-level
 * node, on the TreeView's Nodes. A node already at the edge, or one not in any tree, stays where
 * it is.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

public static class TreeNodeExtensions
{
    public static void MoveNodeUp(this TreeNode degreeNode)
    {
        TreeNode parent = degreeNode.Parent;
        TreeView treeView = degreeNode.TreeView;
        if (parent != null)
        {
            // Removing before inserting keeps the index arithmetic simple: from A,B,C, moving C up
            // removes it at 2 and inserts it at 1, giving A,C,B.
            int index = parent.Nodes.IndexOf(degreeNode);
            if (index > 0)
            {
                parent.Nodes.RemoveAt(index);
                parent.Nodes.Insert(index - 1, degreeNode);
            }
        }
        else if ((treeView != null) && treeView.Nodes.Contains(degreeNode))
        {
            int num2 = treeView.Nodes.IndexOf(degreeNode);
            if (num2 > 0)
            {
                treeView.Nodes.RemoveAt(num2);
                treeView.Nodes.Insert(num2 - 1, degreeNode);
            }
        }
    }

    public static void MoveNodeDown(this TreeNode degreeNode)
    {
        TreeNode parent = degreeNode.Parent;
        TreeView treeView = degreeNode.TreeView;
        if (parent != null)
        {
            int index = parent.Nodes.IndexOf(degreeNode);
            // The last sibling cannot move down; otherwise the node is reinserted at index+1 after
            // removal, so moving A in A,B,C gives B,A,C.
            if (index < (parent.Nodes.Count - 1))
            {
                parent.Nodes.RemoveAt(index);
                parent.Nodes.Insert(index + 1, degreeNode);
            }
        }
        else if ((treeView != null) && treeView.Nodes.Contains(degreeNode))
        {
            int num2 = treeView.Nodes.IndexOf(degreeNode);
            if (num2 < (treeView.Nodes.Count - 1))
            {
                treeView.Nodes.RemoveAt(num2);
                treeView.Nodes.Insert(num2 + 1, degreeNode);
            }
        }
    }
}
