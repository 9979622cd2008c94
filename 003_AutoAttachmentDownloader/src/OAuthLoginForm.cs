/*
 * Runs a modal dialog that gets an OAuth refresh token for one mail address, so the caller can
 * read it with GetRefreshToken once the dialog closes with OK. The provider returned by the client
 * spec picks one of two paths. For the interactive path, the provider's task is watched on a pool
 * thread. For the non-interactive path, the browser opens at an authorization URI and a code sent
 * back to a loopback address is exchanged for a state. Both paths report through SetStatus, and
 * the success colour is what enables the Continue button.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading.Tasks;
using log4net;
using System.Drawing;
using MailAttachmentDownloader.OAuth;
using MailAttachmentDownloader.Utils;
using System.Threading;
using System.Diagnostics;

public sealed class OAuthLoginForm : Form
{
	public static readonly ILog Log = LogManager.GetLogger(typeof(OAuthLoginForm));

	private Uri authorizationURI = null;
	private string refreshToken = null;
	private readonly string email;
	/// <summary>
	/// The latest state from the non-interactive exchange. It is cleared when that check fails.
	/// </summary>
	private OAuthState state = null;
	private OAuthClientSpecs OauthClientSpec = null;
	private NonInteractiveOAuthProvider niProvider = null;
	private InteractiveOAuthProvider iProvider = null;
	/// <summary>
	/// Passed unchanged to the interactive provider.
	/// </summary>
	private readonly IntPtr nativeWindowHandle;
	/// <summary>
	/// The code received on the loopback address. CheckAuthorization_Click needs it when no refresh
	/// token is held yet.
	/// </summary>
	private string nonInteractiveAuthCode = null;

	private IContainer components = null;
	private GroupBox groupBox;
	private Button callOauthBtn;
	private Button cancelBtn;
	private Panel authPanel;
	private Button authorizeBtn;
	private Label authLabel;
	private Label noteLabel;
	private Panel infoPanel;
	private RichTextBox infoTextBox;
	private Panel statusPanel;
	private Label labelStatus;
	private Label statusCaptionLabel;
	private Button statusDetailsBtn;
	private CheckBox cbUseEmbeddedBrowser;

	/// <summary>
	/// Also serves as the success signal: SetStatus enables Continue only when it is given exactly
	/// this colour.
	/// </summary>
	static readonly Color authColor = Color.LightGreen;
	private static readonly string USE_EMBEDDED_BROWSER = "UseEmbeddedBrowser";

	public string GetRefreshToken()
	{
		return refreshToken;
	}

	public OAuthLoginForm(OAuthClientSpecs oauthSpecs, string email, IntPtr nativeWindowHandle)
	{
		InitializeComponent();

		this.email = email;
		this.OauthClientSpec = oauthSpecs;
		this.nativeWindowHandle = nativeWindowHandle;

		// Exactly one of niProvider and iProvider is set here. Any provider that is not
		// non-interactive is cast to InteractiveOAuthProvider.
		OAuthProvider provider = OauthClientSpec.getOAuthProvider();
		callOauthBtn.Enabled = false;
		if (provider is NonInteractiveOAuthProvider)
		{
			this.niProvider = (NonInteractiveOAuthProvider)provider;
			// Because iProvider is still null, the CheckedChanged handler does nothing for this
			// change.
			cbUseEmbeddedBrowser.Checked = true;
			cbUseEmbeddedBrowser.Enabled = false;
		}
		else
		{
			this.iProvider = (InteractiveOAuthProvider)provider;
			string embeddedBrowserRegValue = RegistryUtils.GetValue(USE_EMBEDDED_BROWSER);
			// If this sets Checked to true, the CheckedChanged handler runs because iProvider is
			// already set, and it writes the value back.
			cbUseEmbeddedBrowser.Checked = embeddedBrowserRegValue != null && embeddedBrowserRegValue == Boolean.TrueString;
			OAuthClientSpecFactory.useEmbeddedBrowser = !cbUseEmbeddedBrowser.Checked;
			cbUseEmbeddedBrowser.Enabled = true;
		}
	}

	/// <summary>
	/// Can be called from any thread. Off the UI thread, it re-enters itself through Invoke on the
	/// label.
	/// </summary>
	public void SetStatus(string message, Color col)
	{
		//necessary b/c these callbacks aren't running on the same thread as
		//the label
		if (labelStatus.InvokeRequired)
		{
			StatusUpdateHandler actor = new StatusUpdateHandler(SetStatus);
			labelStatus.Invoke(actor, new object[] { message, col });
		}
		else
		{
			// Logs the text being replaced, not the new message.
			Log.Info(labelStatus.Text);
			labelStatus.Text = message;
			labelStatus.ForeColor = col;

			if (col == OAuthLoginForm.authColor)
			{
				callOauthBtn.Enabled = true;
			}
		}
	}

	private delegate void StatusUpdateHandler(string message, Color col);

	private void CallOAuth_Click(object sender, EventArgs e)
	{
		callOauthBtn.Enabled = false;
		// The status panel is black, so white keeps the text readable.
		labelStatus.ForeColor = Color.White; // To make the status text visible during authentication

		if (iProvider != null)
		{
			Task<OAuthState> task =
				iProvider.getAuthStateInteractively(email, nativeWindowHandle, true);

			// The wait happens on a pool thread so the dialog stays responsive. All UI updates go
			// through SetStatus.
			ThreadPool.QueueUserWorkItem((unused) =>
			{
				try
				{
					// Possibly it can take some time for the Authorization dialog to appear and receive the focus
					// due to the infrastructure at Google's side. Wait for that here
					Log.Info("Wait for the InteractiveOAuthProvider task");
					SetStatus("A browser window should open. Enter your email & password and click accept.", Color.White);
					// Waits at most 60 × 2000 ms = 120 s. Once the task has finished, each Wait
					// returns at once, and a faulted or canceled task throws here.
					for (int i = 0; i < 60; i++)
					{
						task.Wait(2000);
					}
					Log.Info("InteractiveOAuthProvider task ended: " + task.IsCompleted);
				} catch (AggregateException ae)
				{
					SetStatus("Authorization failed: " +
						(ae.InnerException != null ? ae.InnerException.Message : ae.Message), Color.Red);
					return;
				} catch (Exception ie)
				{
					SetStatus("Authorization failed: " +
						ie.Message, Color.Red);
					return;
				}
				if (task.IsCompleted)
				{
					OAuthState state = task.Result;
					bool unauthorized = state != null && (state.Account == null
						|| !string.Equals(state.Account, email, System.StringComparison.InvariantCultureIgnoreCase));

					if (state != null && state.RefreshToken != null && !unauthorized) // Authnticated successfully
					{
						SetStatus("Authentication successful with " + email + ". Click Continue to proceed.", authColor);
						refreshToken = state.RefreshToken;
					}
					else if (unauthorized)
					{
						SetStatus("Couldn't authenticate " + email + " but authenticated with "
							+ email + " please authorize " + state.Account + " with this tool and try again with "
							+ state.Account + ", or authorice it in your Google account before authorizing it with this tool. Visit https://myaccount.google.com/security", Color.LightBlue);
					}
					else // Authtentication failed
					{
						SetStatus("Couldn't authenticate " + email + ". state=" + (state == null) +
							", state.refreshToken=" + (state != null ? state.RefreshToken == null : true), Color.Red);
					}
				}
				else if (task.IsCanceled || task.IsFaulted)
				{
					SetStatus("Authentication canceled: " + email, Color.Red);
				}
				else
				{
					// Reached when the task has still not finished after the 120 s wait.
					SetStatus("Authentication failed: " + email, Color.Red);
				}
			});
		}

		if (niProvider != null)
		{
			// Fetches the provider from the spec again on each click.
			niProvider = (NonInteractiveOAuthProvider)OauthClientSpec.getOAuthProvider();
			authorizationURI = niProvider.getAuthorizationUri(email);

			if (niProvider.isLoopbackAddress())
			{
				// The method returns at its first incomplete await, so the browser opens without
				// waiting for the code.
				GetAuthCodeFromLoopbackAddress();
			}

			OpenUrlInBrowser(authorizationURI);

			this.SetStatus("A browser window should open. Enter your email & password and click accept.",
				Color.White);
		}
	}

	/// <summary>
	/// The await starts on the UI thread, so by default the continuation, and with it
	/// CheckAuthorization_Click, resumes there.
	/// </summary>
	private async void GetAuthCodeFromLoopbackAddress()
	{
		String code = await niProvider.getAuthorizationCodeFromLoopbackAddress();
		if (!string.IsNullOrWhiteSpace(code))
		{
			nonInteractiveAuthCode = code;
			CheckAuthorization_Click(this, new EventArgs());
		}
	}

	private void CheckAuthorization_Click(object sender, EventArgs e)
	{
		labelStatus.Text = "Checking authorization...";
		labelStatus.ForeColor = Color.Black;
		Log.Info(labelStatus.Text);

		if (niProvider != null)
		{
			try
			{
				// A refresh token already held is refreshed instead of exchanging the code again.
				if (refreshToken != null)
				{
					state = ((OAuthProvider)niProvider).refreshState(refreshToken);
				}
				else
				{
					if (string.IsNullOrEmpty(nonInteractiveAuthCode))
					{
						SetStatus("No authorization code was received.", Color.Red);
						return;
					}
					state = niProvider.getAuthState(nonInteractiveAuthCode, email);
				}

				string authorizedEmail = OauthClientSpec.getEmailFromState(state);
				if (authorizedEmail == null || !authorizedEmail.Trim().ToLower().Equals(email.Trim().ToLower(), StringComparison.OrdinalIgnoreCase))
				{
					string account = authorizedEmail == null ? "(unknown)" : authorizedEmail.ToLower();
					SetStatus("Couldn't authenticate " + email + " but authenticated with "
						+ email.ToLower() + " please authorize " + account + " with this tool and try again with "
						+ account + ", or authorice it in your Google account before authorizing it with this tool. Visit https://myaccount.google.com/security", Color.LightBlue);
				}
				else
				{
					// The token is kept only when the authorized account matches the requested
					// email.
					refreshToken = state.RefreshToken;
					SetStatus("Authentication successful with " + authorizedEmail + ". Click Continue to proceed.", authColor);
				}
			}
			catch (Exception ex)
			{
				Log.Error("Authorization check failed", ex);
				SetStatus("Authorization check failed: " + ex.Message, Color.Red);
				refreshToken = null;
				state = null;
			}
		}
	}

	private void ContinueToDownload_Click(object sender, EventArgs e)
	{
		DialogResult = DialogResult.OK;
		Close();
	}

	public static void OpenUrlInBrowser(Uri uri)
	{
		// Any launch failure is logged as a warning and not rethrown.
		try { Process.Start(uri.AbsoluteUri); } catch (Exception ex) { Log.Warn("Although OpenDocument indicated failure, an application probably still opened.", ex); }
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds the layout. Continue starts disabled even though it is the AcceptButton. The checkbox
	/// handler saves its state and updates the factory flag only for an interactive provider, and
	/// registry write errors are ignored. The "..." button shows the full status text in a message
	/// box, because the label may be clipped.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(OAuthLoginForm));
		this.groupBox = new GroupBox();
		this.infoPanel = new Panel();
		this.infoTextBox = new RichTextBox();
		this.noteLabel = new Label();
		this.authPanel = new Panel();
		this.cbUseEmbeddedBrowser = new CheckBox();
		this.authorizeBtn = new Button();
		this.authLabel = new Label();
		this.callOauthBtn = new Button();
		this.cancelBtn = new Button();
		this.statusPanel = new Panel();
		this.statusDetailsBtn = new Button();
		this.labelStatus = new Label();
		this.statusCaptionLabel = new Label();
		this.groupBox.SuspendLayout();
		this.infoPanel.SuspendLayout();
		this.authPanel.SuspendLayout();
		this.statusPanel.SuspendLayout();
		this.SuspendLayout();
		// 
		// groupBox
		// 
		this.groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.groupBox.Controls.Add(this.infoPanel);
		this.groupBox.Controls.Add(this.authPanel);
		this.groupBox.Location = new Point(12, 12);
		this.groupBox.Name = "groupBox";
		this.groupBox.Size = new Size(567, 274);
		this.groupBox.TabIndex = 1;
		this.groupBox.TabStop = false;
		// 
		// infoPanel
		// 
		this.infoPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.infoPanel.Controls.Add(this.infoTextBox);
		this.infoPanel.Controls.Add(this.noteLabel);
		this.infoPanel.Location = new Point(6, 78);
		this.infoPanel.Name = "infoPanel";
		this.infoPanel.Size = new Size(554, 188);
		this.infoPanel.TabIndex = 6;
		// 
		// infoTextBox
		// 
		this.infoTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.infoTextBox.BorderStyle = BorderStyle.None;
		this.infoTextBox.Cursor = Cursors.Default;
		this.infoTextBox.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		this.infoTextBox.ForeColor = Color.Black;
		this.infoTextBox.Location = new Point(50, 3);
		this.infoTextBox.Name = "infoTextBox";
		this.infoTextBox.ReadOnly = true;
		this.infoTextBox.ScrollBars = RichTextBoxScrollBars.Vertical;
		this.infoTextBox.Size = new Size(501, 167);
		this.infoTextBox.TabIndex = 7;
		this.infoTextBox.TabStop = false;
		this.infoTextBox.Text = resources.GetString("infoTextBox.Text");
		// 
		// noteLabel
		// 
		this.noteLabel.AutoSize = true;
		this.noteLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.noteLabel.Location = new Point(3, 3);
		this.noteLabel.Name = "noteLabel";
		this.noteLabel.Size = new Size(33, 13);
		this.noteLabel.TabIndex = 4;
		this.noteLabel.Text = "Note:";
		// 
		// authPanel
		// 
		this.authPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		this.authPanel.Controls.Add(this.cbUseEmbeddedBrowser);
		this.authPanel.Controls.Add(this.authorizeBtn);
		this.authPanel.Controls.Add(this.authLabel);
		this.authPanel.Location = new Point(7, 10);
		this.authPanel.Name = "authPanel";
		this.authPanel.Size = new Size(554, 62);
		this.authPanel.TabIndex = 1;
		// 
		// cbUseEmbeddedBrowser
		// 
		this.cbUseEmbeddedBrowser.Anchor = AnchorStyles.Top;
		this.cbUseEmbeddedBrowser.AutoSize = true;
		this.cbUseEmbeddedBrowser.Location = new Point(357, 37);
		this.cbUseEmbeddedBrowser.Name = "cbUseEmbeddedBrowser";
		this.cbUseEmbeddedBrowser.Size = new Size(155, 17);
		this.cbUseEmbeddedBrowser.TabIndex = 5;
		this.cbUseEmbeddedBrowser.Text = "Use default system browser";
		this.cbUseEmbeddedBrowser.UseVisualStyleBackColor = true;
		this.cbUseEmbeddedBrowser.CheckedChanged += new EventHandler((object sender, EventArgs e) =>
		{
			if (iProvider != null)
			{
				try
				{
					RegistryUtils.SetValue(USE_EMBEDDED_BROWSER, cbUseEmbeddedBrowser.Checked ? Boolean.TrueString : Boolean.FalseString);
				}
				catch
				{
				}
				OAuthClientSpecFactory.useEmbeddedBrowser = !cbUseEmbeddedBrowser.Checked;
			}
		});
		// 
		// authorizeBtn
		// 
		this.authorizeBtn.Anchor = AnchorStyles.Top;
		this.authorizeBtn.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.authorizeBtn.Location = new Point(318, 8);
		this.authorizeBtn.Name = "authorizeBtn";
		this.authorizeBtn.Size = new Size(225, 23);
		this.authorizeBtn.TabIndex = 1;
		this.authorizeBtn.Text = "Authorize";
		this.authorizeBtn.UseVisualStyleBackColor = true;
		this.authorizeBtn.Click += new EventHandler(this.CallOAuth_Click);
		// 
		// authLabel
		// 
		this.authLabel.Anchor = AnchorStyles.Top;
		this.authLabel.AutoSize = true;
		this.authLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		this.authLabel.Location = new Point(12, 13);
		this.authLabel.Name = "authLabel";
		this.authLabel.Size = new Size(300, 13);
		this.authLabel.TabIndex = 0;
		this.authLabel.Text = "Allow this tool to access your mailbox:";
		// 
		// callOauthBtn
		// 
		this.callOauthBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.callOauthBtn.Enabled = false;
		this.callOauthBtn.Location = new Point(504, 322);
		this.callOauthBtn.Name = "callOauthBtn";
		this.callOauthBtn.Size = new Size(75, 23);
		this.callOauthBtn.TabIndex = 2;
		this.callOauthBtn.Text = "Continue";
		this.callOauthBtn.UseVisualStyleBackColor = true;
		this.callOauthBtn.Click += new EventHandler(this.ContinueToDownload_Click);
		// 
		// cancelBtn
		// 
		this.cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.cancelBtn.DialogResult = DialogResult.Cancel;
		this.cancelBtn.Location = new Point(423, 322);
		this.cancelBtn.Name = "cancelBtn";
		this.cancelBtn.Size = new Size(75, 23);
		this.cancelBtn.TabIndex = 3;
		this.cancelBtn.Text = "Cancel";
		this.cancelBtn.UseVisualStyleBackColor = true;
		this.cancelBtn.Click += new EventHandler((object sender, EventArgs e) =>
		{
			DialogResult = DialogResult.Cancel;
			Close();
		});
		// 
		// statusPanel
		// 
		this.statusPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.statusPanel.BackColor = Color.Black;
		this.statusPanel.Controls.Add(this.statusDetailsBtn);
		this.statusPanel.Controls.Add(this.labelStatus);
		this.statusPanel.Controls.Add(this.statusCaptionLabel);
		this.statusPanel.ForeColor = Color.White;
		this.statusPanel.Location = new Point(12, 292);
		this.statusPanel.Name = "statusPanel";
		this.statusPanel.Size = new Size(567, 23);
		this.statusPanel.TabIndex = 4;
		// 
		// statusDetailsBtn
		// 
		this.statusDetailsBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.statusDetailsBtn.ForeColor = Color.Black;
		this.statusDetailsBtn.Location = new Point(545, 2);
		this.statusDetailsBtn.Name = "statusDetailsBtn";
		this.statusDetailsBtn.Size = new Size(19, 21);
		this.statusDetailsBtn.TabIndex = 14;
		this.statusDetailsBtn.Text = "...";
		this.statusDetailsBtn.UseVisualStyleBackColor = true;
		this.statusDetailsBtn.Click += new EventHandler((object sender, EventArgs e) =>
		{
			MessageBox.Show(labelStatus.Text, "Status");
		});
		// 
		// labelStatus
		// 
		this.labelStatus.AutoSize = true;
		this.labelStatus.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		this.labelStatus.Location = new Point(67, 3);
		this.labelStatus.Name = "labelStatus";
		this.labelStatus.Size = new Size(11, 15);
		this.labelStatus.TabIndex = 1;
		this.labelStatus.Text = "-";
		// 
		// statusCaptionLabel
		// 
		this.statusCaptionLabel.AutoSize = true;
		this.statusCaptionLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.statusCaptionLabel.Location = new Point(6, 3);
		this.statusCaptionLabel.Name = "statusCaptionLabel";
		this.statusCaptionLabel.Size = new Size(55, 15);
		this.statusCaptionLabel.TabIndex = 0;
		this.statusCaptionLabel.Text = "Status:";
		// 
		// OAuthLoginForm
		// 
		this.AcceptButton = this.callOauthBtn;
		this.AutoScaleDimensions = new SizeF(6F, 13F);
		this.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = this.cancelBtn;
		this.ClientSize = new Size(591, 357);
		this.Controls.Add(this.statusPanel);
		this.Controls.Add(this.cancelBtn);
		this.Controls.Add(this.callOauthBtn);
		this.Controls.Add(this.groupBox);
		this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.MinimumSize = new Size(607, 362);
		this.Name = "OAuthLoginForm";
		this.StartPosition = FormStartPosition.CenterParent;
		this.Text = "Mail account authorization";
		this.groupBox.ResumeLayout(false);
		this.infoPanel.ResumeLayout(false);
		this.infoPanel.PerformLayout();
		this.authPanel.ResumeLayout(false);
		this.authPanel.PerformLayout();
		this.statusPanel.ResumeLayout(false);
		this.statusPanel.PerformLayout();
		this.ResumeLayout(false);
	}
}
