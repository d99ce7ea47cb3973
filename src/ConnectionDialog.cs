/*
 * Lets the user choose between connecting to a typed host and waiting for a connection, then
 * exposes that choice. Okay starts disabled and is enabled the first time either radio button
 * changes; clicking it sets DialogResult to OK and closes the form. Every close, including Cancel,
 * copies the radio state and the text box into fields, so callers read Server and HostName after
 * the dialog has closed and check DialogResult to tell OK from Cancel.
 */
namespace FreeGo
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog asking whether to connect to a given host or to wait
	/// for an incoming connection.
	/// </summary>
	public class ConnectionDialog : System.Windows.Forms.Form
	{
	    private System.Windows.Forms.RadioButton clientButton;
	    private System.Windows.Forms.RadioButton serverButton;
	    private System.Windows.Forms.TextBox IPAddressBox;
	    private System.Windows.Forms.Button okayButton;
	    private System.Windows.Forms.Button cancelButton;

    	private bool wantServer;
	    private string targetHostName;

    	/// <summary>
		/// This Member is required by the Form Designer
		/// </summary>
        private System.ComponentModel.Container components;
        
    	/// <summary>
        /// Constructor for class ConnectionDialog
        /// </summary>       
        public ConnectionDialog()
		{
			// Required for Windows
			InitializeComponent();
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
            this.clientButton = new System.Windows.Forms.RadioButton();
            this.serverButton = new System.Windows.Forms.RadioButton();
            this.IPAddressBox = new System.Windows.Forms.TextBox();
            this.okayButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // clientButton
            // 
            this.clientButton.Location = new System.Drawing.Point(8, 8);
            this.clientButton.Name = "clientButton";
            this.clientButton.Size = new System.Drawing.Size(144, 24);
            this.clientButton.TabIndex = 0;
            this.clientButton.Text = "Connect to IP address:";
            this.clientButton.CheckedChanged += new System.EventHandler(this.CheckChangedHandler);
            // 
            // serverButton
            // 
            this.serverButton.Location = new System.Drawing.Point(8, 32);
            this.serverButton.Name = "serverButton";
            this.serverButton.Size = new System.Drawing.Size(128, 24);
            this.serverButton.TabIndex = 1;
            this.serverButton.Text = "Wait for connection";
            this.serverButton.CheckedChanged += new System.EventHandler(this.CheckChangedHandler);
            // 
            // IPAddressBox
            // 
            this.IPAddressBox.Location = new System.Drawing.Point(136, 10);
            this.IPAddressBox.Name = "IPAddressBox";
            this.IPAddressBox.TabIndex = 2;
            this.IPAddressBox.Text = "";
            // 
            // okayButton
            // 
            this.okayButton.Enabled = false;
            this.okayButton.Location = new System.Drawing.Point(72, 64);
            this.okayButton.Name = "okayButton";
            this.okayButton.TabIndex = 3;
            this.okayButton.Text = "Okay";
            this.okayButton.Click += new System.EventHandler(this.OkayClickHandler);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(160, 64);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            // 
            // ConnectionDialog
            // 
            this.AcceptButton = this.okayButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(248, 94);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okayButton);
            this.Controls.Add(this.IPAddressBox);
            this.Controls.Add(this.serverButton);
            this.Controls.Add(this.clientButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionDialog";
            this.ShowInTaskbar = false;
            this.Text = "Connection";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ClosingHandler);
            this.ResumeLayout(false);

		}

		private void ClosingHandler(object sender,CancelEventArgs e)
		{
			wantServer=serverButton.Checked;
			targetHostName=IPAddressBox.Text;
		}

		private void CheckChangedHandler(object sender,System.EventArgs e)
		{
			// A change to either radio button enables Okay, and nothing disables it again, so OK
			// can only be chosen once a mode has been picked.
			okayButton.Enabled=true;
		}

		private void OkayClickHandler(object sender,System.EventArgs e)
		{
			DialogResult=DialogResult.OK;
			Close();
		}


		
		/// <summary>
		/// Server property
		/// </summary>
        public bool Server
		{
			get
			{
				return wantServer;
			}
		}
		
		/// <summary>
		/// HostName property
		/// </summary>
        public string HostName
		{
			get
			{
				// Null until the dialog has closed once.
				return targetHostName;
			}
		}

	}//End of class ConnectionDialog

}//End of namespace FreeGo
