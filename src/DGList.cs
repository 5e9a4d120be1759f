using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SideCar
{
	/// <summary>
	/// List editor window. The caller fills the rows of items, sets the header and title, shows it
	/// modally and reads the rows back when it closes.
	/// </summary>
	public class DGList : Form
	{
		public DataGridView items;

		private DataGridViewTextBoxColumn Item;

		private IContainer components = null;

		public DGList()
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
			this.items = new DataGridView();
			this.Item = new DataGridViewTextBoxColumn();
			((ISupportInitialize)this.items).BeginInit();
			this.SuspendLayout();
			// 
			// items
			// 
			this.items.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.items.BackgroundColor = SystemColors.ControlLight;
			this.items.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.items.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Item
			});
			this.items.Dock = DockStyle.Fill;
			this.items.Name = "items";
			this.items.TabIndex = 0;
			// 
			// Item
			// 
			this.Item.HeaderText = "Items";
			this.Item.Name = "Item";
			// 
			// DGList
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(300, 260);
			this.Controls.Add(this.items);
			this.Name = "DGList";
			this.Text = "List Items";
			((ISupportInitialize)this.items).EndInit();
			this.ResumeLayout(false);
		}
	}
}
