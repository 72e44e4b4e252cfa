/*
 * Shows a progress window in one of two modes chosen at construction. In Continuous mode the bar
 * sweeps back and forth between its ends with no fixed goal; in the other mode it tracks a row
 * number against a maximum set by SetMaximum. Progress arrives through IncrementProgressBar and
 * ends with SetStatusComplete, and both switch to the dialog's thread when called from another
 * one. The Cancel button, also triggered by Escape as the form's CancelButton, sets Canceled and
 * closes the form.
 */
namespace JalviVio.BEL.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class StatusDialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set only by the Cancel click. Nothing here halts the work, so the code driving progress
        /// must read Canceled to stop.
        /// </summary>
        private           bool			_canceled = false;
        private			  bool			_loaded = false;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblStatus;
        private Infragistics.Win.UltraWinProgressBar.UltraProgressBar progressBar;
        private StatusDialogType _statusDialogType;

		public StatusDialog(StatusDialogType statusDialogType)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            progressBar.Value = 0;
			
			_statusDialogType = statusDialogType;
			if (_statusDialogType == StatusDialogType.Continuous)
			{
				progressBar.Text = "";
				progressBar.Maximum = 100;
			}
			else
			{
				progressBar.Text = "[Formatted]";
			}
			
		    this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.StatusDialog_Load);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progressBar = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
            this.SuspendLayout();
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(8, 8);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(296, 16);
            this.lblStatus.TabIndex = 1;
            this.lblStatus.Text = "Merging Query Files";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(120, 64);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 32);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(296, 23);
            this.progressBar.TabIndex = 0;
            this.progressBar.Text = "[Formatted]";
            // 
            // StatusDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(314, 98);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatusDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);

		}
		#endregion

		private void RefreshDisplay()
		{
			lblStatus.Refresh();
			progressBar.Refresh();
        }

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			_canceled = true;
            this.Close();
		}

		private void StatusDialog_Load(object sender, System.EventArgs e)
		{
			_loaded = true;
		}

		/// <summary>
		/// Touches the controls directly, with no InvokeRequired check, so it must run on the
		/// dialog's thread.
		/// </summary>
		public void SetMaximum(int maximum)
		{
			progressBar.Minimum = 0;
			progressBar.Maximum = maximum;
			// Makes each step about one percent of the range: a maximum of 2500 gives 25, and any
			// maximum under 200 gives 1 after integer division.
			progressBar.Step = Math.Max(1, maximum / 100);
			RefreshDisplay();
			btnCancel.Refresh();
		}

		public void IncrementProgressBar(int currentRow)
		{
			// The caller's thread is not the dialog's: the bar changes on the dialog's own thread.
			if (InvokeRequired)
			{
				Invoke(new Action<int>(IncrementProgressBar), currentRow);
				return;
			}

			// Continuous mode reverses at the ends: at Minimum the step becomes +10 and at Maximum
			// it becomes -10, so the bar bounces and currentRow is ignored.
			if (_statusDialogType == StatusDialogType.Continuous)
			{
				if (progressBar.Value == progressBar.Maximum)
				{
					progressBar.Step = -10;
				}
				else if (progressBar.Value == progressBar.Minimum)
				{
					progressBar.Step = 10;
				}

				progressBar.PerformStep();

				RefreshDisplay();
			}
			else
			{
				// Advances at most one step per call, and only once currentRow passes the next
				// mark: with Step 25 and Value 0, row 26 moves the bar to 25, while row 20 does
				// nothing.
				if (currentRow > progressBar.Value + progressBar.Step)
				{
					progressBar.PerformStep();
					RefreshDisplay();
				}
			}
		}

		public void SetStatusComplete()
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(SetStatusComplete));
				return;
			}

			// Fills the bar before closing, so the last repaint shows it complete.
			progressBar.Value = progressBar.Maximum;
			RefreshDisplay();
            this.Close();
		}

		public string Description
		{
			get	
			{
				return lblStatus.Text;
			}
			set
			{
				lblStatus.Text = value;
			}
		}

		public bool Canceled
		{
			get	
			{
				return _canceled;
			}  
		}

		public bool Loaded
		{
			get
			{
				return (_loaded);
			}
		}
    }
}
