namespace FreeGo
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// The MDI main window: it holds the views of every game, the buttons
	/// that act on the game of the active view, and the status bar.
	/// </summary>
	public class FreeGoMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// The one main window, set when it is made.
		/// </summary>
		public static FreeGoMain parentWindow;
		/// <summary>
		/// How many games have been made so far.
		/// </summary>
		public static int documentCount=0;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel toolBar;
		private System.Windows.Forms.Button btnNewGame;
		private System.Windows.Forms.Button btnNewView;
		private System.Windows.Forms.Button btnConnect;
		private System.Windows.Forms.Button btnDisconnect;
		private System.Windows.Forms.Button btnPass;
		private System.Windows.Forms.Button btnGhosts;
		public System.Windows.Forms.Button btnDeleteMode;
		private System.Windows.Forms.Button btnSend;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.Timer commsTimer;

		public FreeGoMain()
		{
			// Required for Windows
			InitializeComponent();

			parentWindow=this;
			// There is no game yet.
			DisableItems();
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolBar = new System.Windows.Forms.Panel();
			this.btnNewGame = new System.Windows.Forms.Button();
			this.btnNewView = new System.Windows.Forms.Button();
			this.btnConnect = new System.Windows.Forms.Button();
			this.btnDisconnect = new System.Windows.Forms.Button();
			this.btnPass = new System.Windows.Forms.Button();
			this.btnGhosts = new System.Windows.Forms.Button();
			this.btnDeleteMode = new System.Windows.Forms.Button();
			this.btnSend = new System.Windows.Forms.Button();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.commsTimer = new System.Windows.Forms.Timer(this.components);
			this.toolBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Controls.Add(this.btnNewGame);
			this.toolBar.Controls.Add(this.btnNewView);
			this.toolBar.Controls.Add(this.btnConnect);
			this.toolBar.Controls.Add(this.btnDisconnect);
			this.toolBar.Controls.Add(this.btnPass);
			this.toolBar.Controls.Add(this.btnGhosts);
			this.toolBar.Controls.Add(this.btnDeleteMode);
			this.toolBar.Controls.Add(this.btnSend);
			this.toolBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.toolBar.Name = "toolBar";
			this.toolBar.Size = new System.Drawing.Size(656, 30);
			this.toolBar.TabIndex = 0;
			// 
			// btnNewGame
			// 
			this.btnNewGame.Location = new System.Drawing.Point(4, 4);
			this.btnNewGame.Name = "btnNewGame";
			this.btnNewGame.Size = new System.Drawing.Size(76, 23);
			this.btnNewGame.TabIndex = 0;
			this.btnNewGame.Text = "New game";
			this.btnNewGame.Click += new System.EventHandler(this.NewGameClickHandler);
			// 
			// btnNewView
			// 
			this.btnNewView.Location = new System.Drawing.Point(84, 4);
			this.btnNewView.Name = "btnNewView";
			this.btnNewView.Size = new System.Drawing.Size(76, 23);
			this.btnNewView.TabIndex = 1;
			this.btnNewView.Text = "New view";
			this.btnNewView.Click += new System.EventHandler(this.NewViewClickHandler);
			// 
			// btnConnect
			// 
			this.btnConnect.Location = new System.Drawing.Point(164, 4);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(76, 23);
			this.btnConnect.TabIndex = 2;
			this.btnConnect.Text = "Connect";
			this.btnConnect.Click += new System.EventHandler(this.ConnectClickHandler);
			// 
			// btnDisconnect
			// 
			this.btnDisconnect.Location = new System.Drawing.Point(244, 4);
			this.btnDisconnect.Name = "btnDisconnect";
			this.btnDisconnect.Size = new System.Drawing.Size(76, 23);
			this.btnDisconnect.TabIndex = 3;
			this.btnDisconnect.Text = "Disconnect";
			this.btnDisconnect.Click += new System.EventHandler(this.DisconnectClickHandler);
			// 
			// btnPass
			// 
			this.btnPass.Location = new System.Drawing.Point(324, 4);
			this.btnPass.Name = "btnPass";
			this.btnPass.Size = new System.Drawing.Size(76, 23);
			this.btnPass.TabIndex = 4;
			this.btnPass.Text = "Pass";
			this.btnPass.Click += new System.EventHandler(this.PassClickHandler);
			// 
			// btnGhosts
			// 
			this.btnGhosts.Location = new System.Drawing.Point(404, 4);
			this.btnGhosts.Name = "btnGhosts";
			this.btnGhosts.Size = new System.Drawing.Size(76, 23);
			this.btnGhosts.TabIndex = 5;
			this.btnGhosts.Text = "Ghosts";
			this.btnGhosts.Click += new System.EventHandler(this.GhostsClickHandler);
			// 
			// btnDeleteMode
			// 
			this.btnDeleteMode.Location = new System.Drawing.Point(484, 4);
			this.btnDeleteMode.Name = "btnDeleteMode";
			this.btnDeleteMode.Size = new System.Drawing.Size(86, 23);
			this.btnDeleteMode.TabIndex = 6;
			this.btnDeleteMode.Text = "Sel. on r.c.";
			this.btnDeleteMode.Click += new System.EventHandler(this.DeleteModeClickHandler);
			// 
			// btnSend
			// 
			this.btnSend.Location = new System.Drawing.Point(574, 4);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(76, 23);
			this.btnSend.TabIndex = 7;
			this.btnSend.Text = "Send";
			this.btnSend.Click += new System.EventHandler(this.SendClickHandler);
			// 
			// statusBar
			// 
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(656, 22);
			this.statusBar.TabIndex = 1;
			this.statusBar.Text = "Black to move";
			// 
			// commsTimer
			// 
			this.commsTimer.Enabled = true;
			this.commsTimer.Interval = 200;
			this.commsTimer.Tick += new System.EventHandler(this.CommsTimerTickHandler);
			// 
			// FreeGoMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(656, 480);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.toolBar);
			this.IsMdiContainer = true;
			this.Name = "FreeGoMain";
			this.Text = "FreeGo";
			this.toolBar.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		[STAThread]
		static void Main()
		{
			Application.Run(new FreeGoMain());
		}

		/// <summary>
		/// Shows the given text in a message box captioned FreeGo.
		/// </summary>
		public static void ShowMessageBox(string text)
		{
			MessageBox.Show(text,"FreeGo");
		}

		public void SetStatusBarText(string text)
		{
			statusBar.Text=text;
		}

		/// <summary>
		/// Disables every button that needs a game, that is all but New game.
		/// </summary>
		public void DisableItems()
		{
			SetItemsEnabled(false);
		}

		private void SetItemsEnabled(bool enabled)
		{
			foreach(Control button in toolBar.Controls)
				if(button!=btnNewGame)
					button.Enabled=enabled;
		}

		/// <summary>
		/// The game of the active view, which every button but New game acts on.
		/// </summary>
		private FreeGoDoc ActiveDocument()
		{
			return ((FreeGoView)ActiveMdiChild).GetDocument();
		}

		private void NewGameClickHandler(object sender,System.EventArgs e)
		{
			// The game opens its own first view and takes documentCount+1 as its id.
			new FreeGoDoc(this);
			documentCount++;
			SetItemsEnabled(true);
		}

		private void NewViewClickHandler(object sender,System.EventArgs e)
		{
			FreeGoDoc doc=ActiveDocument();
			FreeGoView view=new FreeGoView(doc,this);
			doc.AddView(view);
			view.Show();
		}

		private void ConnectClickHandler(object sender,System.EventArgs e)
		{
			FreeGoDoc doc=ActiveDocument();
			ConnectionDialog dialog=new ConnectionDialog();
			if(dialog.ShowDialog(this)!=DialogResult.OK)
				return;
			bool connected;
			if(dialog.Server)
				connected=doc.Server();
			else
				connected=doc.Client(dialog.HostName);
			if(!connected)
				ShowMessageBox("No connection was made.");
		}

		private void DisconnectClickHandler(object sender,System.EventArgs e)
		{
			FreeGoDoc doc=ActiveDocument();
			if(doc.IsConnected())
				doc.Disconnect();
		}

		private void PassClickHandler(object sender,System.EventArgs e)
		{
			FreeGoDoc doc=ActiveDocument();
			if(doc.IsAllowedToPass())
				doc.Pass(true);
			else
				ShowMessageBox("It is not your turn.");
		}

		private void GhostsClickHandler(object sender,System.EventArgs e)
		{
			FreeGoDoc doc=ActiveDocument();
			doc.PlacingGhostStones=!doc.PlacingGhostStones;
		}

		private void DeleteModeClickHandler(object sender,System.EventArgs e)
		{
			// The property sets this button's text and the status bar itself.
			FreeGoDoc doc=ActiveDocument();
			doc.DeleteOnRightClick=!doc.DeleteOnRightClick;
		}

		private void SendClickHandler(object sender,System.EventArgs e)
		{
			FreeGoView view=(FreeGoView)ActiveMdiChild;
			if(view.GetDocument().SendTextMessage(view.tbChatInput.Text))
			{
				view.tbLog.AppendText(view.tbChatInput.Text+Environment.NewLine);
				view.tbChatInput.Text="";
			}
			else
				ShowMessageBox("There is no connection to send the message over.");
		}

		/// <summary>
		/// Handles what the partners have sent, on this window's thread, once for
		/// each game however many views it has. The timer is stopped meanwhile, so
		/// a message box shown for one message doesn't let the next ones be handled
		/// underneath it.
		/// </summary>
		private void CommsTimerTickHandler(object sender,System.EventArgs e)
		{
			commsTimer.Stop();
			try
			{
				foreach(FreeGoView view in MdiChildren)
					view.GetDocument().ResetCheckCommsAttention();
				foreach(FreeGoView view in MdiChildren)
					view.GetDocument().CheckComms();
			}
			finally
			{
				commsTimer.Start();
			}
		}
	}//End of class FreeGoMain

}//End of namespace FreeGo
