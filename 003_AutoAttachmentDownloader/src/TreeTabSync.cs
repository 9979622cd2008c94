/*
 * Keeps a TreeView and TabControl given at construction; Initialize, Attach and Detach have empty
 * bodies, so calling them has no effect.
 */
using System.Windows.Forms;

public sealed class TreeTabSync
{
	private readonly TreeView treeView;
	private readonly TabControl tabControl;

	public TreeTabSync(TreeView treeView, TabControl tabControl)
	{
		this.treeView = treeView;
		this.tabControl = tabControl;
	}

	private TreeView getTreeView()
	{
		return this.treeView;
	}

	private TabControl getTabControl()
	{
		return this.tabControl;
	}

	public void Initialize()
	{
		
	}

	public void Attach()
	{
		
	}

	public void Detach()
	{
		
	}
}
