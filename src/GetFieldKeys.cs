/*
 * Shows two labelled text boxes, one for the read key and one for the write key of a custom field;
 * the boxes are public so the code that opens the form can read their text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SideCar
{
	/// <summary>
	/// Key window: the read and write keys of a custom field.
	/// </summary>
	public class GetFieldKeys : Form
	{
		public TextBox readKey;

		public TextBox writeKey;

		private Label readKeyLabel;

		private Label writeKeyLabel;

		private IContainer components = null;

		public GetFieldKeys()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.readKeyLabel = new Label();
			this.readKey = new TextBox();
			this.writeKeyLabel = new Label();
			this.writeKey = new TextBox();
			this.SuspendLayout();
			// 
			// readKeyLabel
			// 
			this.readKeyLabel.AutoSize = true;
			this.readKeyLabel.Location = new Point(12, 15);
			this.readKeyLabel.Name = "readKeyLabel";
			this.readKeyLabel.Text = "Read Key";
			// 
			// readKey
			// 
			this.readKey.Location = new Point(90, 12);
			this.readKey.Name = "readKey";
			this.readKey.Size = new Size(180, 20);
			this.readKey.TabIndex = 0;
			// 
			// writeKeyLabel
			// 
			this.writeKeyLabel.AutoSize = true;
			this.writeKeyLabel.Location = new Point(12, 41);
			this.writeKeyLabel.Name = "writeKeyLabel";
			this.writeKeyLabel.Text = "Write Key";
			// 
			// writeKey
			// 
			this.writeKey.Location = new Point(90, 38);
			this.writeKey.Name = "writeKey";
			this.writeKey.Size = new Size(180, 20);
			this.writeKey.TabIndex = 1;
			// 
			// GetFieldKeys
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(284, 72);
			this.Controls.Add(this.readKeyLabel);
			this.Controls.Add(this.readKey);
			this.Controls.Add(this.writeKeyLabel);
			this.Controls.Add(this.writeKey);
			this.Name = "GetFieldKeys";
			this.Text = "Field Keys";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
