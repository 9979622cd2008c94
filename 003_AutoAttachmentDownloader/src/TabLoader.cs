/*
 * Pairs a tree node and tab page with a tag and two callbacks, and hands out wrapped triggers that
 * run the start callback at most through one locked path. The show trigger first runs the start
 * callback if it never ran, then runs the show callback. Both wrappers lock on the instance, so
 * triggers from different threads run one at a time.
 */
using System.Windows.Forms;

public sealed class TabLoader
{
	public delegate void LoadHandler();

	public delegate void ShowHandler();
	
	private readonly TreeNode realTreeNode;
	private readonly TabPage realTabPage;
	private readonly object controlObject;
	/// <summary>
	/// Wrapped triggers handed out by GetLoadTrigger and GetShowTrigger; the Orig fields hold the
	/// caller's callbacks, which may be null.
	/// </summary>
	private readonly LoadHandler startFunction;
	private readonly ShowHandler stopFunction;
	private readonly LoadHandler startFunctionOrig;
	private readonly ShowHandler stopFunctionOrig;
	private bool isStarted;
	private bool isEverStarted;
	
	public TabLoader(TreeNode realTreeNode,
	                 TabPage realTabPage,
	                 object controlObject,
	                 LoadHandler startFunction,
	                 ShowHandler stopFunction)
	{
		this.realTreeNode = realTreeNode;
		this.realTabPage = realTabPage;
		this.controlObject = controlObject;
		this.stopFunctionOrig = stopFunction;
		
		this.startFunction = () => startRecurringFunctionInAnotherThread();
		
		this.stopFunction = () => {
			lock (this) {
				// Monitor locks are reentrant, so starting here while holding the lock does not
				// deadlock.
				if (!this.isEverStarted) {
					this.startRecurringFunctionInAnotherThread();
				}
				
				// isStarted is true only while the start callback runs; if that callback triggers
				// show on the same thread, the show callback is skipped.
				if (!this.isStarted) {
					if (this.getRealStopFunction() != null) {
						this.getRealStopFunction()();
					}
				}
			}};

		this.startFunctionOrig = startFunction;
	}
	
	public TreeNode GetNode()
	{
		return this.realTreeNode;
	}

	public TabPage GetTab()
	{
		return this.realTabPage;
	}

	public object GetTag()
	{
		return this.controlObject;
	}

	public LoadHandler GetLoadTrigger()
	{
		return this.startFunction;
	}

	public ShowHandler GetShowTrigger()
	{
		return this.stopFunction;
	}

	private LoadHandler getRealStartFunction()
	{
		return this.startFunctionOrig;
	}

	private ShowHandler getRealStopFunction()
	{
		return this.stopFunctionOrig;
	}

	private void startRecurringFunctionInAnotherThread()
	{
		// Runs the start callback synchronously on the calling thread.
		lock (this) {
			try {
				this.isStarted = true;
				
				if (this.getRealStartFunction() != null) {
					this.getRealStartFunction()();
				}
			}
			finally {
				// The finally block marks the loader as ever started even if the callback throws,
				// so a later show trigger will not retry the load.
				this.isStarted = false;
				this.isEverStarted = true;
			}
		}
	}
}
