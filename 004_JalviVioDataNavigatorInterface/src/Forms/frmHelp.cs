/*
 * Shows a small help dialog whose link label opens a support page. The constructor attaches the
 * target to the label's link after InitializeComponent. The click handler passes it to
 * Process.Start only when the link data is a string beginning with "www".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace JalviVio.DataNavigatorInterface.Forms
{
	public class frmHelp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bnClose;
		private System.Windows.Forms.LinkLabel lblHelpLink;
        private System.ComponentModel.Container components = null;

		public frmHelp()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// Adds the clickable range carrying the target as LinkData, which
			// lblHelpLink_LinkClicked reads back.
			lblHelpLink.Links.Add(0,35,"www.support.example/index-1.html");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>        
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmHelp));
            this.label1 = new System.Windows.Forms.Label();
            this.lblHelpLink = new System.Windows.Forms.LinkLabel();
            this.bnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(40, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(259, 27);
            this.label1.TabIndex = 0;
            this.label1.Text = "To view help please click on following link:";
            // 
            // lblHelpLink
            // 
            this.lblHelpLink.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.lblHelpLink.Location = new System.Drawing.Point(55, 92);
            this.lblHelpLink.Name = "lblHelpLink";
            this.lblHelpLink.Size = new System.Drawing.Size(228, 27);
            this.lblHelpLink.TabIndex = 2;
            this.lblHelpLink.Text = "JalviVio Support Page";
            this.lblHelpLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblHelpLink_LinkClicked);
            // 
            // bnClose
            // 
            this.bnClose.Location = new System.Drawing.Point(125, 157);
            this.bnClose.Name = "bnClose";
            this.bnClose.Size = new System.Drawing.Size(90, 26);
            this.bnClose.TabIndex = 3;
            this.bnClose.Text = "&Close";
            this.bnClose.Click += new System.EventHandler(this.bnClose_Click);
            // 
            // frmHelp
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(338, 212);
            this.Controls.Add(this.bnClose);
            this.Controls.Add(this.lblHelpLink);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmHelp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Help Contents";
            this.ResumeLayout(false);

        }
		#endregion

		private void bnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void lblHelpLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// A link with no string data, or with data not starting with "www", is ignored.
			string target = e.Link.LinkData as string;
			if(target!=null && target.StartsWith("www")) 
				Process.Start(target);		
		}

	}
}
