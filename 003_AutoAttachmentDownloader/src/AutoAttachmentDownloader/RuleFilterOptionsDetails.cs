/*
 * Maps tree nodes to TabLoader handlers so a node resolves to its handler's tag model or tab page,
 * and a model back to its node. Lookups by node go through GetDetailsHandlerForNode, and null
 * results pass through.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;

namespace AutoAttachmentDownloader
{
	public class RuleFilterOptionsDetails
	{
		private Dictionary<TreeNode, global::TabLoader> nodeHandlers = new Dictionary<TreeNode, TabLoader>();

		public static readonly ILog logger = LogManager.GetLogger(typeof(RuleFilterOptionsDetails));

		public RuleFilterOptionsDetails()
		{
		}

		public void AddNodeMappings(TreeNode node, TabLoader handler)
		{
			// Dictionary.Add throws if the node is already mapped, so each node can be registered
			// only once.
			nodeHandlers.Add(node, handler);
		}

		public TreeNode GetTreeNodeForModel(object model)
		{
			foreach (KeyValuePair<TreeNode, TabLoader> item in nodeHandlers)
			{
				// Tags are compared by reference, and the first match in enumeration order is
				// returned.
				if (item.Value.GetTag() == model)
				{
					return item.Key;
				}
			}
			return null;
		}

		public object GetModelForNode(TreeNode node)
		{
			TabLoader detailsHandlerForNode = GetDetailsHandlerForNode(node);
			if (detailsHandlerForNode != null)
			{
				return detailsHandlerForNode.GetTag();
			}
			return null;
		}

		public TabPage GetPageForNode(TreeNode node)
		{
			TabLoader detailsHandlerForNode = GetDetailsHandlerForNode(node);
			if (detailsHandlerForNode != null)
			{
				return detailsHandlerForNode.GetTab();
			}
			return null;
		}

		public TabLoader GetDetailsHandlerForNode(TreeNode node)
		{
			TabLoader result = null;
			if (node == null)
			{
				return result;
			}
			// An unmapped node is logged as a warning, and any exception is swallowed, so both
			// cases return null.
			try
			{
				if (nodeHandlers.ContainsKey(node))
				{
					result = nodeHandlers[node];
				}
				else if (node.Name != null)
				{
					logger.Warn(global::ResourceStringLoader.GetString(2050115819) + node.Name);
				}
				else
				{
					logger.Warn(global::ResourceStringLoader.GetString(2050115646));
				}
			}
			catch (global::System.Exception)
			{
			}
			return result;
		}
	}
}
