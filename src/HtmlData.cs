/*
 * Shows the database's custom fields in a grid, in one of two modes held in the mode string:
 * "edit" lists field definitions above a grid of dropdown items, and "entry" shows and edits one
 * disc's values in place. LoadFieldArray builds one row per loaded Field and calls GetFieldValue
 * to read each row's value from the host by domain, name and type; selecting a row in edit mode
 * reads it again the same way. Overlay text box and date picker, a list dialog and an image file
 * dialog write edited values back into the Contents cells, keeping each combo cell's DataSource,
 * Value and Tag list in step. Saving turns the rows into a new Field array. In entry mode it
 * writes SideCar values to the disc; in edit mode it re-registers filter fields and stores the
 * attributes XML as a global setting.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Invelos.DVDProfilerPlugin;

namespace SideCar
{
	public class HtmlData : Form
	{
		/// <summary>
		/// Shared by every instance of the form. LoadCustomFields replaces it through ref, and
		/// saving replaces it with one slot per grid row; rows whose Status is "Pending" leave
		/// their slot null.
		/// </summary>
		public static Field[] CustomDataFields = new Field[0];

		/// <summary>
		/// Disc whose values are read and, in entry mode, written. When it is null, GetFieldValue
		/// uses the host's displayed disc for that call only, and this field stays null.
		/// </summary>
		public IDVDInfo SourceDVD;

		/// <summary>
		/// Main grid. Every handler finds cells by column name, such as Cells["Status"], so the
		/// Name values set in InitializeComponent must not change.
		/// </summary>
		public DataGridView fieldlist;

		public PictureBox pictureBox1;

		private DataGridViewTextBoxColumn Items;

		/// <summary>
		/// Single-column grid of dropdown items. It is shown only in edit mode, and only for the
		/// two dropdown types.
		/// </summary>
		public DataGridView fieldarraydata;

		private OpenFileDialog openFileDialog1;

		private MenuStrip menuStrip1;

		private ToolStripMenuItem flagAllToolStripMenuItem;

		private ToolStripMenuItem unFlagAllToolStripMenuItem;

		private ToolStripMenuItem invertFlagsToolStripMenuItem;

		private ToolStripMenuItem fileToolStripMenuItem;

		private ContextMenuStrip contextMenuStrip1;

		/// <summary>
		/// Hides or shows the rows outside the SideCar and SideCarUser domains, and is passed to
		/// LoadCustomFields when fields are loaded.
		/// </summary>
		internal CheckBox otherplugins;

		/// <summary>
		/// Hides or shows the SideCar and SideCarUser rows; saving copies it into each SideCar
		/// field's SkipLoad.
		/// </summary>
		internal CheckBox showdefault;

		internal Label itemsLabel;

		internal ToolStripMenuItem refreshToolStripMenuItem;

		internal ToolStripMenuItem saveChangesToolStripMenuItem;

		internal ToolStripMenuItem exitToolStripMenuItem;

		private ToolStripMenuItem toolStripMenuItem1;

		private ContextMenuStrip contextMenuStrip2;

		private ToolStripMenuItem imageNormalToolStripMenuItem;

		private ToolStripMenuItem imageStretchToolStripMenuItem;

		private ToolStripMenuItem imageZoomToolStripMenuItem;

		private ToolStripMenuItem imagePreviewToolStripMenuItem;

		private ToolStripMenuItem defaultToolStripMenuItem;

		public ToolStripMenuItem flagToolStripMenuItem;

		private ToolStripSeparator toolStripSeparator1;

		public ToolStripMenuItem resetToDefaultsToolStripMenuItem;

		private ProgressBar progressBar1;

		private ToolStripSeparator toolStripSeparator2;

		/// <summary>
		/// Text box placed over a Contents cell to edit String and Integer values in entry mode;
		/// its Tag holds the cell it writes to.
		/// </summary>
		private TextBox textover;

		/// <summary>
		/// Date picker placed over a DateTime Contents cell in entry mode; its Tag holds the target
		/// cell.
		/// </summary>
		private DateTimePicker dateover;

		private ToolStripSeparator toolStripSeparator3;

		private ToolStripMenuItem clearImageToolStripMenuItem;

		private DataGridViewCheckBoxColumn Flag;

		private DataGridViewComboBoxColumn Status;

		private DataGridViewTextBoxColumn Domain;

		private DataGridViewTextBoxColumn FieldName;

		private DataGridViewTextBoxColumn Caption;

		private DataGridViewComboBoxColumn Type;

		private DataGridViewComboBoxColumn Contents;

		private DataGridViewTextBoxColumn ReadKey;

		private DataGridViewTextBoxColumn WriteKey;

		private DataGridViewCheckBoxColumn Backup;

		private DataGridViewCheckBoxColumn Online;

		internal CheckBox useGUICaption;

		internal string DefaultReadKey;

		internal string DefaultWriteKey;

		/// <summary>
		/// Copy of the form caption, taken when the form loads.
		/// </summary>
		private string OriginalTitle;

		/// <summary>
		/// Form-level write key used by every entry-mode write in
		/// saveChangesToolStripMenuItem_Click and by the image seeding in GetFieldValue. The
		/// AuxData keys are separate and are used for field creation, deletion and global settings.
		/// </summary>
		private string sidcarWriteKey;

		private string sidcarReadKey;

		/// <summary>
		/// Every branch compares this with "edit" or "entry". Load sizes the grid and sets the
		/// Caption header from it, so it has to be set before the form is shown.
		/// </summary>
		internal string mode;

		private IContainer components = null;

		/// <summary>
		/// Host interface. Most methods call through it without a null check, so it must be set
		/// before the grid is loaded or saved.
		/// </summary>
		private IDVDProfilerAPI dvdProfilerAPI;

		public IDVDProfilerAPI DVDProfilerAPI
		{
			get
			{
				return dvdProfilerAPI;
			}
			set
			{
				dvdProfilerAPI = value;
			}
		}

		public HtmlData()
		{
			DefaultReadKey = "";
			DefaultWriteKey = "";
			OriginalTitle = "";
			sidcarWriteKey = "protectedwritekey";
			sidcarReadKey = "";
			mode = "edit";
			InitializeComponent();
			// Mono makes the form's BindingContext on the first combo box edit, and the rebinding
			// that follows ends that edit with an empty value; made here, it is there before.
			BindingContext = new BindingContext();
			// The dropdown defaults that GetFieldValue expects come from fieldlist_RowsAdded,
			// which is attached at the end of the constructor.
			Load += new EventHandler(HtmlData_Load);
			// The designer leaves this box checked and already subscribed. Detaching the handler
			// first turns the box off without running the row-visibility loop over an empty grid.
			otherplugins.CheckedChanged -= new EventHandler(otherplugins_CheckedChanged);
			otherplugins.Checked = false;
			otherplugins.CheckedChanged += new EventHandler(otherplugins_CheckedChanged);
			// Gives each new row non-null defaults, so later code can call ToString on Status,
			// Domain and Type without a null check.
			fieldlist.RowsAdded += new DataGridViewRowsAddedEventHandler(fieldlist_RowsAdded);
		}

		/// <summary>
		/// Setting the three check boxes from the AuxData statics raises their CheckedChanged
		/// handlers, so row visibility follows the saved choices before the layout below is
		/// applied.
		/// </summary>
		private void HtmlData_Load(object sender, EventArgs e)
		{
			useGUICaption.Checked = AuxData.useGUICaption;
			showdefault.Checked = AuxData.showSideCar;
			otherplugins.Checked = AuxData.showOther;
			if (mode == "edit")
			{
				// Edit mode leaves room below the grid for the items label and items grid. With
				// the designer sizes and no scroll margin: 470 − 0 − 17 − 53 − 18 − 128 − 5 = 249
				// pixels high.
				fieldlist.Size = new Size(fieldlist.Width, ClientSize.Height - AutoScrollMargin.Height - progressBar1.Height - fieldlist.Location.Y - itemsLabel.Height - fieldarraydata.Height - 5);
				fieldlist.Columns["Caption"].HeaderText = "GUI Caption";
				useGUICaption.Visible = true;
			}
			else
			{
				// Entry mode has no items grid, so the grid runs from its top (Y = 53) to the
				// bottom: 470 + 0 − 53 = 417 pixels with the designer sizes.
				fieldlist.Size = new Size(fieldlist.Width, ClientSize.Height + AutoScrollMargin.Height - fieldlist.Location.Y);
				fieldlist.Columns["Caption"].HeaderText = "Field Name or GUI Caption";
				useGUICaption.Visible = false;
			}
			// Each handler is removed before it is added, so a handler is never attached twice to
			// the same event.
			fieldlist.SelectionChanged -= new EventHandler(fieldlist_SelectionChanged);
			fieldlist.MouseClick -= new MouseEventHandler(fieldlist_MouseClick);
			fieldlist.MouseDoubleClick -= new MouseEventHandler(fieldlist_MouseDoubleClick);
			SizeChanged -= new EventHandler(HtmlData_SizeChanged);
			fieldlist.EditingControlShowing -= new DataGridViewEditingControlShowingEventHandler(fieldlist_EditingControlShowing);
			fieldlist.SelectionChanged += new EventHandler(fieldlist_SelectionChanged);
			fieldlist.MouseClick += new MouseEventHandler(fieldlist_MouseClick);
			fieldlist.MouseDoubleClick += new MouseEventHandler(fieldlist_MouseDoubleClick);
			SizeChanged += new EventHandler(HtmlData_SizeChanged);
			fieldlist.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(fieldlist_EditingControlShowing);
			OriginalTitle = Text;
			fieldlist.Columns["Contents"].SortMode = DataGridViewColumnSortMode.NotSortable;
			// Fills the items grid and Contents cell for whichever row is already selected when
			// the form opens.
			fieldlist_SelectionChanged(sender, e);
			dateover.Visible = false;
			// Leaving the items grid is what writes the edited items back to the selected row and
			// to the shared data sources.
			fieldarraydata.MouseLeave += new EventHandler(fieldarraydata_MouseLeave);
		}

		/// <summary>
		/// Copies the items grid into the selected row's Contents combo cell and into
		/// AuxData.datasources under "Domain.FieldName". Rows whose Contents cell has been replaced
		/// by an image cell are skipped.
		/// </summary>
		private void fieldarraydata_MouseLeave(object sender, EventArgs e)
		{
			// Mono raises MouseLeave when the grid's editing control appears under the pointer,
			// which ends each edit after one key; the pointer has not left the grid then.
			if (fieldarraydata.ClientRectangle.Contains(fieldarraydata.PointToClient(Control.MousePosition)))
			{
				return;
			}
			if (fieldlist.SelectedRows.Count < 1)
			{
				return;
			}
			DataGridViewRow selectedRow = fieldlist.SelectedRows[0];
			if (selectedRow.Cells["Contents"].GetType() != typeof(DataGridViewComboBoxCell))
			{
				return;
			}
			// Commits an item that is still being typed, so the loop below reads it.
			fieldarraydata.CommitEdit(DataGridViewDataErrorContexts.Display);
			fieldarraydata.EndEdit();
			ArrayList items = new ArrayList();
			// The grid's empty new row is left out, so only real items are collected.
			foreach (DataGridViewRow row in fieldarraydata.Rows)
			{
				if (row.Index != fieldarraydata.NewRowIndex)
				{
					items.Add(row.Cells["Items"].Value);
				}
			}
			DataGridViewComboBoxCell contentsCell = (DataGridViewComboBoxCell)selectedRow.Cells["Contents"];
			if (items.Count > 0)
			{
				// A cell with no real value yet takes the new items as its source and shows the
				// first one.
				if ((contentsCell.DataSource as ArrayList)[0] == null & string.IsNullOrEmpty(contentsCell.Value as string))
				{
					contentsCell.DataSource = items;
					contentsCell.Value = items[0];
				}
				// If the items do not hold the current value, the cell falls back to the first
				// item as a string.
				if (items.IndexOf(contentsCell.Value) < 0)
				{
					contentsCell.DataSource = items;
					contentsCell.Value = items[0].ToString();
				}
			}
			else
			{
				// With no items left, the cell gets a one-item source holding "" and an empty
				// value, so the combo box still has something to match.
				ArrayList emptyItems = new ArrayList();
				emptyItems.Add("");
				items = emptyItems;
				contentsCell.DataSource = items;
				contentsCell.Value = "";
			}
			// The Tag is what saving reads as the field's DataSource, so it is kept the same list
			// as the cell's source.
			contentsCell.Tag = items;
			AuxData.UpdateGlobalDataSource(ref AuxData.datasources, items, selectedRow.Cells["Domain"].Value.ToString() + "." + selectedRow.Cells["FieldName"].Value.ToString());
		}

		/// <summary>
		/// In entry mode, double-clicking a Read/Write Image row lets the user pick a picture file,
		/// which then replaces the row's Contents cell.
		/// </summary>
		private void fieldlist_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (mode != "entry")
			{
				return;
			}
			if (fieldlist.Rows[fieldlist.CurrentCell.RowIndex].Cells["Status"].Value.ToString().ToLower() != "read/write")
			{
				return;
			}
			bool isImage = fieldlist.Rows[fieldlist.CurrentCell.RowIndex].Cells["Type"].Value.ToString().ToLower() == "image";
			if (!isImage)
			{
				return;
			}
			// Reset clears filters and paths left from an earlier use of the shared dialog before
			// it opens at My Pictures.
			openFileDialog1.Reset();
			openFileDialog1.FileName = "";
			openFileDialog1.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			openFileDialog1.Multiselect = false;
			if (openFileDialog1.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			string fileName = openFileDialog1.FileName;
			if (fileName != null)
			{
				// If the chosen file does not exist, pictureBox1 keeps its earlier image, and that
				// image is what the new cell shows.
				if (File.Exists(fileName))
				{
					Image image = Image.FromFile(fileName);
					// 122500 is 350 × 350. A 400 × 300 picture (120000 pixels) is kept as is; 500
					// × 300 (150000) goes through resizeImage, and the original is disposed.
					if (image.Size.Height * image.Size.Width > 122500)
					{
						Image original = image;
						image = AuxData.resizeImage(original, new Size(350, 350));
						original.Dispose();
					}
					pictureBox1.Image = image;
				}
			}
			else
			{
				Bitmap blank = new Bitmap(1, 1);
				if (pictureBox1.Image == null)
				{
					pictureBox1.Image = blank;
				}
			}
			// A new image cell replaces the combo cell. Saving later finds a Bitmap value there
			// and stores it as JPEG bytes. The Tag keeps the chosen path.
			DataGridViewImageCell imageCell = new DataGridViewImageCell();
			imageCell.ImageLayout = DataGridViewImageCellLayout.Zoom;
			imageCell.Value = pictureBox1.Image;
			imageCell.Tag = fileName;
			fieldlist.Rows[fieldlist.CurrentCell.OwningRow.Index].Cells["Contents"] = imageCell;
		}

		/// <summary>
		/// Keeps the grid height in step with the window using the same formulas as HtmlData_Load.
		/// </summary>
		private void HtmlData_SizeChanged(object sender, EventArgs e)
		{
			if (mode == "edit")
			{
				fieldlist.Size = new Size(fieldlist.Width, ClientSize.Height - AutoScrollMargin.Height - progressBar1.Height - fieldlist.Location.Y - itemsLabel.Height - fieldarraydata.Height - 5);
			}
			else
			{
				fieldlist.Size = new Size(fieldlist.Width, ClientSize.Height + AutoScrollMargin.Height - fieldlist.Location.Y);
			}
		}

		/// <summary>
		/// Shows the host's last error text if it has one, and otherwise a fixed message.
		/// </summary>
		private void fieldlist_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Mono's CommitEdit also parses a cell that is not being edited, which an image cell
			// cannot do; .NET raises no such error.
			if (e.Context == DataGridViewDataErrorContexts.Commit && !fieldlist.IsCurrentCellInEditMode)
			{
				return;
			}
			string lastError = DVDProfilerAPI.GetLastError();
			if (string.IsNullOrEmpty(lastError))
			{
				lastError = "Cannot create custom field array.\r\nContact plugin author.";
			}
			MessageBox.Show(lastError, "Critical Error.");
		}

		/// <summary>
		/// Works from the hit-tested row, but places overlays over the current cell's rectangle.
		/// Both overlays are hidden first, so only one is ever visible.
		/// </summary>
		private void fieldlist_MouseClick(object sender, MouseEventArgs e)
		{
			DataGridView.HitTestInfo hit = fieldlist.HitTest(e.X, e.Y);
			if (hit.RowIndex < 0 | hit.ColumnIndex < 0)
			{
				return;
			}
			dateover.Visible = false;
			textover.Visible = false;
			Rectangle cellRect = fieldlist.GetCellDisplayRectangle(fieldlist.CurrentCell.ColumnIndex, fieldlist.CurrentCell.RowIndex, true);
			string type = fieldlist.Rows[hit.RowIndex].Cells["Type"].Value.ToString();
			if (e.Button == MouseButtons.Left)
			{
				// Only entry-mode clicks on the Contents column edit values; other columns use the
				// grid's own editing.
				if (mode == "entry" & fieldlist.CurrentCell.OwningColumn.Name == "Contents")
				{
					int rowIndex = fieldlist.CurrentCell.RowIndex;
					if ((string)fieldlist.Rows[rowIndex].Cells["Status"].Value == "Read/Write")
					{
						switch (type)
						{
						case "List":
						{
							// The list editor is seeded from the Tag list. When the Tag is set,
							// listItems is that same list object, so clearing and refilling it
							// after the dialog closes updates the Tag in place.
							DGList listEditor = new DGList();
							ArrayList listItems = new ArrayList();
							if (fieldlist.CurrentCell.Tag != null)
							{
								listItems = (ArrayList)fieldlist.CurrentCell.Tag;
								foreach (object item in listItems)
								{
									listEditor.items.Rows.Add(new object[1] { item });
								}
							}
							listEditor.StartPosition = FormStartPosition.CenterParent;
							listEditor.Text = "Edit List Items";
							listEditor.items.Columns[0].HeaderText = fieldlist.Rows[fieldlist.CurrentCell.RowIndex].Cells["Caption"].Value.ToString();
							listEditor.ShowDialog();
							listItems.Clear();
							// Empty rows, including the dialog grid's new row, are dropped. Saving
							// writes this Tag list as the List field's string array.
							foreach (DataGridViewRow row in listEditor.items.Rows)
							{
								if (!string.IsNullOrEmpty((string)row.Cells[0].Value))
								{
									listItems.Add(row.Cells[0].Value);
								}
							}
							fieldlist.CurrentCell.Tag = listItems;
							fieldlist.CommitEdit(DataGridViewDataErrorContexts.Display);
							fieldlist.EndEdit();
							break;
						}
						case "DateTime":
							dateover.Size = fieldlist.CurrentCell.Size;
							// The cell rectangle is relative to the grid; adding the grid's
							// location turns it into form coordinates for the overlay.
							dateover.Location = new Point(fieldlist.Location.X + cellRect.X, fieldlist.Location.Y + cellRect.Y);
							dateover.Visible = true;
							dateover.BringToFront();
							dateover.Focus();
							dateover.Tag = fieldlist.CurrentCell;
							// Mono parses Text in the picker's current format, so the format is set first.
							dateover.Format = DateTimePickerFormat.Short;
							// A disc with no date holds DateTime.MinValue, below the picker's MinDate;
							// the picker then starts on today's date.
							DateTime cellDate;
							if (DateTime.TryParse(fieldlist.CurrentCell.Value.ToString(), out cellDate) && cellDate < dateover.MinDate)
							{
								dateover.Value = DateTime.Today;
							}
							else
							{
								dateover.Text = fieldlist.CurrentCell.Value.ToString();
							}
							// TextChanged and ValueChanged both go to the same handler and are
							// detached first, so each change writes the cell only once.
							dateover.Show();
							dateover.TextChanged -= new EventHandler(dateover_TextChanged);
							dateover.TextChanged += new EventHandler(dateover_TextChanged);
							// Mono's picker raises neither TextChanged nor CloseUp when the date
							// changes, only ValueChanged.
							dateover.ValueChanged -= new EventHandler(dateover_TextChanged);
							dateover.ValueChanged += new EventHandler(dateover_TextChanged);
							dateover.CloseUp -= new EventHandler(dateover_CloseUp);
							dateover.DropDown -= new EventHandler(dateover_DropDown);
							dateover.CloseUp += new EventHandler(dateover_CloseUp);
							dateover.DropDown += new EventHandler(dateover_DropDown);
							break;
						// Boolean and the two dropdown types fall through to the cell's own combo
						// editor, which uses the DataSource that GetFieldValue set.
						case "Boolean":
							break;
						case "String":
						case "Integer":
							// The text box covers the cell exactly. Its text is checked and
							// written back only when the pointer leaves it, in
							// textover_MouseLeave.
							textover.Size = fieldlist.CurrentCell.Size;
							textover.Text = fieldlist.CurrentCell.Value.ToString();
							textover.Location = new Point(fieldlist.Location.X + cellRect.X, fieldlist.Location.Y + cellRect.Y);
							textover.Visible = true;
							textover.BringToFront();
							textover.Focus();
							textover.Tag = fieldlist.CurrentCell;
							textover.MouseLeave -= new EventHandler(textover_MouseLeave);
							textover.MouseLeave += new EventHandler(textover_MouseLeave);
							break;
						case "String Dropdown":
						case "Integer Dropdown":
							break;
						}
					}
					else
					{
						// Clicking the value of a row that is not Read/Write locks that cell.
						fieldlist.Rows[rowIndex].Cells["Contents"].ReadOnly = true;
					}
				}
			}
			else if (e.Button == MouseButtons.Right)
			{
				// A right-click first selects the row under the pointer, so the context menu acts
				// on that row and not on the earlier selection.
				fieldlist.ClearSelection();
				fieldlist.Rows[hit.RowIndex].Selected = true;
				if (mode == "edit")
				{
					// In edit mode the menu offers deletion of the selected field.
					contextMenuStrip1.Show(fieldlist, e.Location);
				}
				else if (mode == "entry")
				{
					if (fieldlist.Columns["Contents"].Index == hit.ColumnIndex && fieldlist.Rows[hit.RowIndex].Cells[hit.ColumnIndex].GetType() == typeof(DataGridViewImageCell))
					{
						// The edit is ended before the image menu opens, so the menu's changes are
						// not overwritten by a pending edit.
						fieldlist.EndEdit();
						contextMenuStrip2.Show(fieldlist, e.Location);
					}
				}
			}
		}

		/// <summary>
		/// Replaces the target cell's source with a one-item list holding the picker text. The
		/// value is cleared before the swap and set after it, so the value always matches the one
		/// item. The Tag gets the same list.
		/// </summary>
		private void dateover_TextChanged(object sender, EventArgs e)
		{
			DateTimePicker picker = sender as DateTimePicker;
			fieldlist.CommitEdit(DataGridViewDataErrorContexts.Display);
			DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)picker.Tag;
			cell.Value = null;
			ArrayList source = new ArrayList();
			source.Add(picker.Text);
			cell.DataSource = source;
			cell.Value = picker.Text;
			cell.Tag = cell.DataSource;
			fieldlist.EndEdit();
		}

		private void dateover_DropDown(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Writes the same one-item source as dateover_TextChanged, but leaves the grid edit open.
		/// </summary>
		private void dateover_CloseUp(object sender, EventArgs e)
		{
			DateTimePicker picker = (DateTimePicker)sender;
			DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)picker.Tag;
			cell.Value = null;
			ArrayList source = new ArrayList();
			source.Add(picker.Text);
			cell.DataSource = source;
			cell.Value = picker.Text;
			cell.Tag = cell.DataSource;
		}

		/// <summary>
		/// Checks the overlay text against the row type and writes it only if it passes. For
		/// example, "12a" in an Integer row fails int.TryParse, so the cell keeps its old value.
		/// Either way the box is emptied and hidden.
		/// </summary>
		private void textover_MouseLeave(object sender, EventArgs e)
		{
			TextBox box = (TextBox)sender;
			// The type is read from the current cell's row. The Tag cell is the one the overlay
			// opened on, and clicking elsewhere moves the current cell.
			string type = fieldlist.Rows[fieldlist.CurrentCell.RowIndex].Cells["Type"].Value.ToString();
			if (box.Tag.GetType() != typeof(DataGridViewComboBoxCell))
			{
				return;
			}
			DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)box.Tag;
			int intValue;
			bool boolValue;
			bool accept = false;
			switch (type)
			{
			case "String":
				accept = true;
				break;
			case "Integer":
				accept = int.TryParse(box.Text, out intValue);
				break;
			case "Boolean":
				accept = bool.TryParse(box.Text, out boolValue);
				break;
			}
			if (accept)
			{
				cell.Value = null;
				ArrayList source = new ArrayList();
				source.Add(box.Text);
				cell.DataSource = source;
				cell.Value = box.Text;
				cell.Tag = cell.DataSource;
			}
			box.Text = "";
			box.Visible = false;
			fieldlist.CommitEdit(DataGridViewDataErrorContexts.Display);
			fieldlist.EndEdit();
		}

		/// <summary>
		/// Runs on every selection change and also directly from Load and from refresh. A pending
		/// grid edit is committed before the row is read again.
		/// </summary>
		private void fieldlist_SelectionChanged(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows.Count < 1)
			{
				return;
			}
			int index = fieldlist.SelectedRows[0].Index;
			if (index < 0)
			{
				return;
			}
			fieldlist.CommitEdit(DataGridViewDataErrorContexts.Display);
			if (mode == "edit")
			{
				// The row's value is read again from the host, so unsaved Contents edits on that
				// row are replaced by the stored value.
				GetFieldValue(index, ref fieldlist, ref fieldarraydata, SourceDVD);
				if (fieldlist.Rows[index].Cells["Type"].Value == (object)"String Dropdown" | fieldlist.Rows[index].Cells["Type"].Value == (object)"Integer Dropdown")
				{
					fieldarraydata.Visible = true;
					itemsLabel.Visible = true;
				}
				else
				{
					fieldarraydata.Visible = false;
					itemsLabel.Visible = false;
				}
			}
		}

		/// <summary>
		/// Reads one row's stored value by domain, field name and type. It fills that row's
		/// Contents cell (DataSource, Value, Tag) and, for dropdown types, the items grid. It
		/// returns the value as text; an Image row with no read key returns the blank image cell
		/// itself. Cells are reached both through the parameters and through this.fieldlist and
		/// this.fieldarraydata; every caller here passes the form's own grids, so both refer to the
		/// same objects.
		/// </summary>
		internal object GetFieldValue(int rowix, ref DataGridView fieldlist, ref DataGridView fieldarraydata, IDVDInfo SourceDVD)
		{
			object result = null;
			// Mono selects a row it adds before RowsAdded gives it its defaults, so Status can
			// still be null here.
			if (rowix == fieldlist.NewRowIndex | fieldlist.Rows[rowix].Cells["Status"].Value == (object)"Pending" | fieldlist.Rows[rowix].Cells["Status"].Value == null)
			{
				return result;
			}
			string domain = "";
			string fieldName = "";
			string status = "Pending";
			string readKey = null;
			string writeKey = null;
			status = fieldlist.Rows[rowix].Cells["Status"].Value.ToString();
			domain = fieldlist.Rows[rowix].Cells["Domain"].Value.ToString();
			fieldName = fieldlist.Rows[rowix].Cells["FieldName"].Value.ToString();
			// Only the SideCar domains and the two Enhanced domains get a read key. Any other
			// domain keeps readKey null, so every type branch below yields "" (or a blank image
			// cell) without asking the host.
			switch (domain)
			{
			case "SideCar":
			case "SideCarUser":
				readKey = AuxData.sidcarReadKey;
				writeKey = AuxData.sidcarWriteKey;
				status = "Read/Write";
				break;
			case "EnhancedTitles":
				readKey = "EnhancedTitles";
				writeKey = null;
				status = "Read Only";
				break;
			case "EnhancedNotes":
				readKey = "EnhancedNotes";
				writeKey = null;
				status = "Read Only";
				break;
			}
			if (SourceDVD == null)
			{
				SourceDVD = DVDProfilerAPI.GetDisplayedDVD();
			}
			object value = "";
			// Contents is unlocked for every row that is read; the customfeatures case below locks
			// it again.
			fieldlist.Rows[rowix].Cells["Contents"].ReadOnly = false;
			ArrayList list = new ArrayList();
			// The items grid is emptied for every row that is read, so it ends up showing only the
			// items of the last dropdown row read.
			this.fieldarraydata.Rows.Clear();
			// The cast needs the Contents cell to still be a combo cell at this point.
			DataGridViewComboBoxCell contentsCell = (DataGridViewComboBoxCell)this.fieldlist.Rows[rowix].Cells["Contents"];
			switch (fieldlist.Rows[rowix].Cells["Type"].Value.ToString())
			{
			case "String":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					value = (SourceDVD.GetCustomString(domain, fieldName, readKey, "") ?? "").ToString();
				}
				switch (domain)
				{
				case "EnhancedTitles":
				case "EnhancedNotes":
				{
					string decoded = "";
					// The Enhanced domains store Base64 of UTF-16 text. An empty stored string is
					// treated as not set and is left as "".
					if (GetText((string)value, out decoded, ""))
					{
						value = decoded;
					}
					break;
				}
				}
				// The combo cell can only show a value that is in its DataSource, so the value is
				// placed in a one-item source. The Tag gets a separate one-item list with the same
				// text.
				ArrayList stringSource = new ArrayList();
				stringSource.Add(value.ToString());
				contentsCell.DataSource = stringSource;
				this.fieldlist.Rows[rowix].Cells["Contents"].Value = value;
				ArrayList stringTag = new ArrayList();
				stringTag.Add(value.ToString());
				contentsCell.Tag = stringTag;
				break;
			}
			case "Boolean":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					// The host's bool becomes "true" or "false". Without a read key the value is
					// "", and ("" == "true") gives "false" for the cell.
					value = SourceDVD.GetCustomBool(domain, fieldName, readKey, false).ToString().ToLower();
				}
				ArrayList boolSource = new ArrayList();
				boolSource.Add("true");
				boolSource.Add("false");
				contentsCell.DataSource = boolSource;
				ArrayList boolTag = new ArrayList();
				boolTag.Add("true");
				boolTag.Add("false");
				contentsCell.Tag = boolTag;
				this.fieldlist.Rows[rowix].Cells["Contents"].Value = ((string)value == "true").ToString().ToLower();
				fieldlist.Rows[rowix].Cells["Contents"].ReadOnly = false;
				break;
			}
			case "DateTime":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					// A disc with no date returns DateTime.MinValue, which becomes a short date in
					// year 1. fieldlist_MouseClick handles that case when the picker opens.
					value = SourceDVD.GetCustomDateTime(domain, fieldName, readKey, DateTime.MinValue).ToShortDateString();
				}
				ArrayList dateSource = new ArrayList();
				dateSource.Add(value);
				contentsCell.DataSource = dateSource;
				// The Tag here is the method's empty list, not the DataSource.
				this.fieldlist.Rows[rowix].Cells["Contents"].Tag = list;
				this.fieldlist.Rows[rowix].Cells["Contents"].Value = value;
				break;
			}
			case "Currency":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					// A missing value comes back as the default 0 and is shown as "0".
					value = SourceDVD.GetCustomCurrency(domain, fieldName, readKey, 0L).ToString();
				}
				ArrayList currencySource = new ArrayList();
				currencySource.Add(value.ToString());
				contentsCell.DataSource = currencySource;
				this.fieldlist.Rows[rowix].Cells["Contents"].Value = value;
				ArrayList currencyTag = new ArrayList();
				currencyTag.Add(value.ToString());
				contentsCell.Tag = currencyTag;
				break;
			}
			case "Integer":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					// 1 is passed as the default, so a disc with no stored value shows "1".
					int intValue = SourceDVD.GetCustomInt(domain, fieldName, readKey, 1);
					value = intValue.ToString();
				}
				ArrayList intSource = new ArrayList();
				intSource.Add(value.ToString());
				contentsCell.DataSource = intSource;
				ArrayList intTag = new ArrayList();
				intTag.Add(value.ToString());
				contentsCell.Tag = intTag;
				this.fieldlist.Rows[rowix].Cells["Contents"].Value = value;
				break;
			}
			case "Integer Dropdown":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					// Example: a stored array [3, 7] gives a new cell with source ["", "3", "7"]
					// and value "3", and items-grid rows 3 and 7. An empty array gives the value
					// "" and only the "" item.
					int[] values = (int[])SourceDVD.GetCustomIntArray(domain, fieldName, readKey);
					if (values.Length > 0)
					{
						value = values[0].ToString();
					}
					else
					{
						value = "";
					}
					contentsCell = new DataGridViewComboBoxCell();
					ArrayList dropdownSource = new ArrayList();
					dropdownSource.Add("");
					contentsCell.DataSource = dropdownSource;
					foreach (int item in values)
					{
						((ArrayList)contentsCell.DataSource).Add(item.ToString());
					}
					contentsCell.Value = value;
					// The new combo cell replaces the existing one, so the source built here is
					// not shared with the column's cell template.
					fieldlist.Rows[rowix].Cells["Contents"] = contentsCell;
					fieldlist.Rows[rowix].Cells["Contents"].Tag = contentsCell.DataSource;
					fieldarraydata.Rows.Clear();
					for (int i = 0; i < ((ArrayList)contentsCell.DataSource).Count; i++)
					{
						if (!((object)"" == ((ArrayList)contentsCell.DataSource)[i]))
						{
							this.fieldarraydata.Rows.Add(new object[1] { ((ArrayList)contentsCell.DataSource)[i] });
						}
					}
				}
				break;
			}
			case "List":
			{
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					try
					{
						// If the host call fails or its result cannot be used as a collection, the
						// list is left empty, so the value becomes "".
						list.AddRange((ICollection)SourceDVD.GetCustomStringArray(domain, fieldName, readKey));
					}
					catch
					{
						list.Clear();
					}
					if (list.Count > 0)
					{
						value = list[0].ToString();
					}
					else
					{
						value = "";
					}
					ArrayList listSource = new ArrayList();
					listSource.Add(value.ToString());
					contentsCell.DataSource = listSource;
					this.fieldlist.Rows[rowix].Cells["Contents"].Value = value;
					// The cell's source holds only the first string, but its Tag holds the whole
					// list. That Tag is what the list editor opens and what saving writes.
					this.fieldlist.Rows[rowix].Cells["Contents"].Tag = list;
				}
				break;
			}
			case "String Dropdown":
			{
				ArrayList dropdownSource = new ArrayList();
				if (readKey == null)
				{
					value = "";
				}
				else
				{
					value = SourceDVD.GetCustomString(domain, fieldName, readKey, "") ?? "";
					switch (fieldName.ToLower())
					{
					// Each known field name falls back to its own AuxData default list.
					// GetGlobalDataSource uses the default only when AuxData.datasources has no
					// list for "domain.fieldName".
					case "customaudios":
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_audios);
						break;
					case "dcopytype":
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_digital);
						break;
					case "videocodecs":
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_codecs);
						break;
					case "dvdowner":
					{
						// If the first user query returns no IDs, a second query with different
						// flags is tried. default_users is rebuilt as "" plus "First Last" for
						// each user found, but only when some IDs came back.
						int[] userIds = (int[])DVDProfilerAPI.GetUserIDs(true, false, false);
						if (userIds.Length == 0)
						{
							userIds = (int[])DVDProfilerAPI.GetUserIDs(false, false, false);
						}
						if (userIds.Length > 0)
						{
							AuxData.default_users.Clear();
							AuxData.default_users.Add("");
							for (int i = 0; i < userIds.Length; i++)
							{
								IDVDProfilerUser user = DVDProfilerAPI.GetUserByID(userIds[i]);
								if (user != null)
								{
									AuxData.default_users.Add(user.GetFirstName() + " " + user.GetLastName());
								}
							}
						}
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_users);
						break;
					}
					case "customcasetype":
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_Casetypes);
						break;
					case "customdisplaymode":
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_Displaymodes);
						break;
					case "customfilmmode":
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, AuxData.default_Filmmodes);
						break;
					case "customfeatures":
						// This field is shown empty and locked. Tracing the steps below, its
						// source becomes [""] and the items grid stays empty.
						value = "";
						fieldlist.Rows[rowix].Cells["Contents"].ReadOnly = true;
						fieldarraydata.Rows.Clear();
						break;
					case "common":
						break;
					default:
					{
						ArrayList fallback = new ArrayList();
						fallback.Add("");
						dropdownSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, domain, fieldName, fallback);
						break;
					}
					}
					// The stored value is put first if it is not an item, so the combo box can
					// show it. Then "" is put before it if missing. The resulting order is "",
					// value, items. Both go into a copy, so the shared list keeps its items.
					dropdownSource = new ArrayList(dropdownSource);
					if (!dropdownSource.Contains(value))
					{
						dropdownSource.Insert(0, value);
					}
					contentsCell.DataSource = dropdownSource;
					// Example: items ["A", "B"] and a stored value "C" give ["C", "A", "B"] and
					// then ["", "C", "A", "B"]. A value that is already an item keeps its place.
					if (!dropdownSource.Contains(""))
					{
						dropdownSource.Insert(0, "");
					}
					contentsCell.Value = string.Concat(value);
					contentsCell.Tag = contentsCell.DataSource;
					fieldarraydata.Rows.Clear();
					// The items grid lists every entry except "", so the stored value shows there
					// even when it was not in the shared list.
					for (int i = 0; i < ((ArrayList)contentsCell.DataSource).Count; i++)
					{
						if ("" != (string)((ArrayList)contentsCell.DataSource)[i])
						{
							this.fieldarraydata.Rows.Add(new object[1] { ((ArrayList)contentsCell.DataSource)[i] });
						}
					}
				}
				break;
			}
			case "Image":
			{
				// The cell starts with a 1 × 1 blank bitmap in Zoom layout, which is what shows
				// whenever no image is read.
				DataGridViewImageCell imageCell = new DataGridViewImageCell();
				Bitmap blank = new Bitmap(1, 1);
				imageCell.Value = blank;
				imageCell.ImageLayout = DataGridViewImageCellLayout.Zoom;
				if (readKey == null)
				{
					value = imageCell;
				}
				else if (!string.IsNullOrEmpty(fieldName))
				{
					try
					{
						// Probes with the form's read key. If the host does not return a byte
						// array, the catch creates it as an image field and seeds a 16 × 16 JPEG.
						// This happens only when the database flag from the host is false.
						result = SourceDVD.GetCustomByteArray(domain, fieldName, sidcarReadKey);
						if (result.GetType() != typeof(byte[]))
						{
							throw new Exception();
						}
					}
					catch
					{
						bool databaseFlag = false;
						string databaseName = "";
						string databaseInfo = "";
						DVDProfilerAPI.GetCurrentDatabaseInformation(out databaseName, out databaseFlag, out databaseInfo);
						if (!databaseFlag)
						{
							DVDProfilerAPI.CreateCustomDVDField(domain, fieldName, (int)dpFieldDataType.dpImage, AuxData.sidcarReadKey, AuxData.sidcarWriteKey);
							SourceDVD.SetCustomByteArray(domain, fieldName, sidcarWriteKey, AuxData.ImageToBytes(new Bitmap(16, 16), ImageFormat.Jpeg));
						}
					}
					// Only entry mode loads the picture. A result of type int means there is no
					// byte array, and a 16 × 16 blank bitmap is shown instead. In edit mode value
					// stays "" and the Contents cell is unchanged.
					if (mode == "entry")
					{
						object stored = SourceDVD.GetCustomByteArray(domain, fieldName, readKey);
						if (stored.GetType() == typeof(int))
						{
							imageCell.Value = new Bitmap(16, 16);
						}
						else
						{
							byte[] imageBytes = (byte[])SourceDVD.GetCustomByteArray(domain, fieldName, readKey);
							imageCell.Value = AuxData.BytesToImage(imageBytes);
						}
						fieldlist.Rows[rowix].Cells["Contents"] = imageCell;
					}
				}
				break;
			}
			}
			// Every branch ends here. The probe result stored above is replaced by value.
			result = value;
			return result;
		}

		/// <summary>
		/// Fills only empty cells of the row at e.RowIndex. LoadFieldArray adds rows one at a time,
		/// so each new row gets these defaults before its real values are set. Flag gets a bool,
		/// while Backup and Online get strings.
		/// </summary>
		private void fieldlist_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
		{
			if (fieldlist.Rows[e.RowIndex].Cells["Flag"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Flag"].Value = false;
			}
			if (fieldlist.Rows[e.RowIndex].Cells["Status"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Status"].Value = "Pending";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["Domain"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Domain"].Value = "SideCarUser";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["FieldName"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["FieldName"].Value = "";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["Caption"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Caption"].Value = "";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["Type"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Type"].Value = "String";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["ReadKey"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["ReadKey"].Value = "no";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["WriteKey"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["WriteKey"].Value = "no";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["Backup"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Backup"].Value = "true";
			}
			if (fieldlist.Rows[e.RowIndex].Cells["Online"].Value == null)
			{
				fieldlist.Rows[e.RowIndex].Cells["Online"].Value = "true";
			}
		}

		/// <summary>
		/// Sets the combo editor to the cell's value. For Read/Write plain-type Contents cells, it
		/// also makes sure the value is in the cell's source so the editor accepts it. Example: a
		/// value "42" with source ["41"] gives the source ["41", "42"] and the same list as Tag.
		/// </summary>
		private void fieldlist_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			// Mono's combo box editor starts on its first item instead of the cell's value.
			ComboBox combo = e.Control as ComboBox;
			if (combo != null)
			{
				combo.SelectedItem = fieldlist.CurrentCell.Value;
			}
			int rowIndex = fieldlist.CurrentCell.RowIndex;
			if (fieldlist.CurrentCell.ColumnIndex != fieldlist.Columns["Contents"].Index)
			{
				return;
			}
			if ((string)fieldlist.Rows[rowIndex].Cells["Status"].Value != "Read/Write")
			{
				return;
			}
			string type = fieldlist.Rows[rowIndex].Cells["Type"].Value.ToString();
			switch (type)
			{
			case "String":
			case "Integer":
			case "DateTime":
			case "Currency":
				// A null value becomes "" before it is added, so the source never holds null from
				// here.
				if (fieldlist.CurrentCell.Value == null)
				{
					fieldlist.CurrentCell.Value = "";
				}
				if (fieldlist.CurrentCell.GetType() == typeof(DataGridViewComboBoxCell))
				{
					ArrayList source = new ArrayList();
					DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)fieldlist.CurrentCell;
					if (cell.DataSource == null)
					{
						source.Add(fieldlist.CurrentCell.Value);
						cell.DataSource = source;
						cell.Tag = source;
					}
					if (!((ArrayList)cell.DataSource).Contains(fieldlist.CurrentCell.Value))
					{
						((ArrayList)cell.DataSource).Add(fieldlist.CurrentCell.Value);
						cell.Tag = cell.DataSource;
					}
				}
				break;
			}
		}

		/// <summary>
		/// Returns the list stored under "domain.fname" in AuxData.datasources, or defaultarray
		/// when there is none or it is null. The stored list is returned itself, not a copy, which
		/// is why GetFieldValue copies it before inserting.
		/// </summary>
		public static object GetGlobalDataSource(IDVDProfilerAPI DVDProfilerAPI, string fdomain, string fname, ArrayList defaultarray)
		{
			object result = null;
			if (AuxData.datasources.ContainsKey(fdomain + "." + fname))
			{
				result = (ArrayList)AuxData.datasources[fdomain + "." + fname];
			}
			if (result != null)
			{
				return result;
			}
			return defaultarray;
		}

		/// <summary>
		/// Reads the "Flagged" attribute of the matching Field node in the Xattributes XML,
		/// ignoring case. With no setting, or no node for this domain and name, it returns true.
		/// </summary>
		public static bool GetFlagFromGlobalAttributes(IDVDProfilerAPI DVDProfilerAPI, string fdomain, string fname)
		{
			bool result = true;
			string globalSetting = DVDProfilerAPI.GetGlobalSetting("SideCar", "Xattributes", AuxData.sidcarReadKey, "");
			XmlDocument document = new XmlDocument();
			if (!string.IsNullOrEmpty(globalSetting))
			{
				document.LoadXml(globalSetting);
				XmlNode node = document.SelectSingleNode("CustomPluginDataAttributes/Field[@Domain='" + fdomain + "' and @FieldName='" + fname + "']");
				if (node != null)
				{
					result = node.Attributes["Flagged"].Value.ToLower() == "true";
				}
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the grid from the Field array loaded by CustomFields.LoadCustomFields. Entry
		/// and edit mode set up each row differently. Any exception stops the loop: rows already
		/// added stay, and a message shows the host's last error or else the exception text.
		/// </summary>
		public void LoadFieldArray(IDVDInfo dvdinfo, IDVDProfilerAPI DVDProAPI)
		{
			string domain = "";
			string status = "";
			string readReq = "";
			string writeReq = "";
			string fieldName = "";
			string sideCarType = "";
			string backup = "";
			string online = "";
			string caption = "";
			object currentValue = new object();
			DataGridViewRow row;
			DataGridViewRow firstRow;
			DataGridViewComboBoxCell contentsCell;
			try
			{
				fieldlist.Rows.Clear();
				CustomFields.LoadCustomFields(DVDProAPI, showdefault.Checked, otherplugins.Checked, ref CustomDataFields);
				foreach (Field field in CustomDataFields)
				{
					domain = field.Domain;
					status = field.Status;
					// bool.Parse accepts only "true" or "false" in any case; other text throws and
					// ends loading through the catch below. The grid shows "yes" or "no".
					readReq = (bool.Parse(field.ReadReq) ? "yes" : "no");
					writeReq = (bool.Parse(field.WriteReq) ? "yes" : "no");
					fieldName = field.FieldName;
					sideCarType = field.SideCarType;
					currentValue = field.CurrentValue;
					backup = field.Backup.ToString().ToLower();
					online = field.Online.ToString().ToLower();
					caption = field.Caption;
					if (mode == "entry")
					{
						// In entry mode a field with no caption is shown by its field name.
						if (string.IsNullOrEmpty(caption))
						{
							caption = fieldName;
						}
						if (fieldlist.Rows.Count == 0)
						{
							fieldlist.Rows.Add();
							row = fieldlist.Rows[0];
						}
						else
						{
							fieldlist.Rows.Add();
							// Mono's GetLastRow(None) matches no row, so the last index is taken directly.
							row = fieldlist.Rows[fieldlist.Rows.Count - 1];
						}
						row.ReadOnly = false;
						// firstRow is used only to find column indexes by name.
						firstRow = fieldlist.Rows[0];
						// The eleven values follow the column order set in InitializeComponent:
						// Flag, Status, Domain, FieldName, Caption, Type, Contents, ReadKey,
						// WriteKey, Backup, Online.
						row.SetValues(new object[11]
						{
							field.Flagged,
							status,
							domain,
							fieldName,
							caption,
							sideCarType,
							currentValue,
							readReq,
							writeReq,
							backup,
							online
						});
						// Locked and Read Only rows are fully read-only. Any row past Pending
						// keeps only Contents editable.
						if (status == "Locked" | status == "Read Only")
						{
							row.ReadOnly = true;
						}
						if (status != "Pending")
						{
							row.Cells[firstRow.Cells["Status"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["Domain"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["ReadKey"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["WriteKey"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["FieldName"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["Type"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["Caption"].ColumnIndex].ReadOnly = true;
							row.Cells[firstRow.Cells["Contents"].ColumnIndex].ReadOnly = false;
						}
						// In entry mode a row shows only if its field is both loaded and flagged.
						row.Visible = field.SkipLoad & field.Flagged;
						contentsCell = (DataGridViewComboBoxCell)row.Cells["Contents"];
						contentsCell.Value = GetFieldValue(row.Index, ref fieldlist, ref fieldarraydata, dvdinfo);
						continue;
					}
					if (fieldlist.Rows.Count == 0)
					{
						fieldlist.Rows.Add();
						row = fieldlist.Rows[0];
					}
					else
					{
						fieldlist.Rows.Add();
						// Mono's GetLastRow(None) matches no row, so the last index is taken directly.
						row = fieldlist.Rows[fieldlist.Rows.Count - 1];
					}
					firstRow = fieldlist.Rows[0];
					// In edit mode only a Pending row may still change its definition columns;
					// Caption stays editable.
					if (status != "Pending")
					{
						row.Cells[firstRow.Cells["Status"].ColumnIndex].ReadOnly = true;
						row.Cells[firstRow.Cells["Domain"].ColumnIndex].ReadOnly = true;
						row.Cells[firstRow.Cells["ReadKey"].ColumnIndex].ReadOnly = true;
						row.Cells[firstRow.Cells["WriteKey"].ColumnIndex].ReadOnly = true;
						row.Cells[firstRow.Cells["FieldName"].ColumnIndex].ReadOnly = true;
						row.Cells[firstRow.Cells["Type"].ColumnIndex].ReadOnly = true;
					}
					if (status == "Locked" | status == "Read Only")
					{
						row.ReadOnly = true;
					}
					// In edit mode SkipLoad alone decides visibility.
					row.Visible = field.SkipLoad;
					contentsCell = (DataGridViewComboBoxCell)row.Cells["Contents"];
					contentsCell.Value = GetFieldValue(row.Index, ref fieldlist, ref fieldarraydata, dvdinfo);
					// Mono's check box cell ignores TrueValue and FalseValue and cannot format a
					// string, so the check box columns get bools.
					row.Cells["Flag"].Value = field.Flagged;
					row.Cells["Domain"].Value = domain;
					row.Cells["Status"].Value = status;
					row.Cells["FieldName"].Value = fieldName;
					row.Cells["Caption"].Value = caption;
					row.Cells["Type"].Value = sideCarType;
					row.Cells["ReadKey"].Value = readReq;
					row.Cells["WriteKey"].Value = writeReq;
					row.Cells["Backup"].Value = field.Backup;
					// The source comes from AuxData.datasources by "Domain.FieldName". Failing
					// that, a one-item list holds the current value. The cell source, its Tag and
					// field.DataSource all end up as the same list.
					contentsCell.DataSource = (ArrayList)AuxData.datasources[domain + "." + fieldName];
					if (contentsCell.DataSource == null)
					{
						ArrayList single = new ArrayList();
						single.Add(contentsCell.Value);
						contentsCell.DataSource = single;
					}
					row.Cells["Contents"].Tag = contentsCell.DataSource;
					row.Cells["Online"].Value = field.Online;
					field.DataSource = (ArrayList)contentsCell.DataSource;
				}
			}
			catch (Exception ex)
			{
				string lastError = DVDProfilerAPI.GetLastError();
				if (string.IsNullOrEmpty(lastError))
				{
					MessageBox.Show(ex.Message);
				}
				else
				{
					MessageBox.Show(lastError);
				}
			}
		}

		/// <summary>
		/// Decodes Base64 into UTF-16 text unless encoded equals TextNotSet, and returns whether
		/// decoding happened. For example, with TextNotSet "" an empty input returns false and sets
		/// text to "". Input that is not valid Base64 makes Convert throw FormatException.
		/// </summary>
		internal bool GetText(string encoded, out string text, string TextNotSet)
		{
			string result = TextNotSet;
			if (encoded != TextNotSet)
			{
				result = System.Text.Encoding.Unicode.GetString(Convert.FromBase64String(encoded));
			}
			text = result;
			return text != TextNotSet;
		}

		/// <summary>
		/// Closes the form with an OK result. Exit also ends here, and neither writes data; saving
		/// is done only by saveChangesToolStripMenuItem_Click.
		/// </summary>
		private void save_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void refresh_Click(object sender, EventArgs e)
		{
			LoadFieldArray(SourceDVD, DVDProfilerAPI);
		}

		private void deleteSelectedToolStripMenuItem_Click(object sender, EventArgs e)
		{
			GetFieldKeys keysDialog = new GetFieldKeys();
			keysDialog.readKey.Text = sidcarReadKey;
			keysDialog.writeKey.Text = sidcarWriteKey;
			int removeIndex = -1;
			// MultiSelect is off, so this loop sees at most one row. Locked rows are refused, Read
			// Only rows are skipped, and Read/Write or Pending rows are deleted after
			// confirmation.
			foreach (DataGridViewRow row in fieldlist.SelectedRows)
			{
				if (row == null || row.Cells["Flag"].Value == null)
				{
					continue;
				}
				try
				{
					if (row.Cells["Status"].Value.ToString() == "Locked")
					{
						MessageBox.Show("locked fields cannot be deleted.", "Warning!");
					}
					else if (row.Cells["Status"].Value.ToString() == "Read/Write" | row.Cells["Status"].Value.ToString() == "Pending")
					{
						if (MessageBox.Show("Please confirm that want to delete custom fields and data.", "Warning!", MessageBoxButtons.OKCancel) == DialogResult.OK)
						{
							string fdomain = string.Concat(row.Cells["Domain"].Value);
							string fieldname = string.Concat(row.Cells["FieldName"].Value);
							string text = DVDProfilerAPI.GetGlobalSetting("SideCar", "Xattributes", AuxData.sidcarReadKey, "");
							XmlDocument document = new XmlDocument();
							document.LoadXml(text);
							// Finds the first Field node whose FieldName and Domain both match the
							// row. If none matches, nothing is deleted.
							XmlNodeList nodes = document.SelectNodes("CustomPluginDataAttributes/Field");
							XmlNode fieldNode = null;
							int fieldNodeIndex = -1;
							if (nodes != null)
							{
								for (int i = 0; i < nodes.Count; i++)
								{
									if (nodes[i].Attributes["FieldName"].Value.Equals(fieldname) & nodes[i].Attributes["Domain"].Value.Equals(fdomain))
									{
										fieldNode = nodes[i];
										fieldNodeIndex = i;
										break;
									}
								}
							}
							if (fieldNode != null)
							{
								// Both the stored filter token and the "Domain.FieldName" filter
								// name are removed, so the field leaves the host's filters
								// whichever way it was registered.
								if (AuxData.FilterTokens.Contains(fdomain + "." + fieldname))
								{
									DVDProfilerAPI.RemoveCustomFilterField((string)AuxData.FilterTokens[fdomain + "." + fieldname]);
									AuxData.FilterTokens.Remove(fdomain + "." + fieldname);
								}
								DVDProfilerAPI.RemoveCustomFilterField(fdomain + "." + fieldname);
								// ChildNodes[1] expects the document to have one node, such as an
								// XML declaration, before the root element.
								document.ChildNodes[1].RemoveChild(fieldNode);
								DVDProfilerAPI.DeleteCustomDVDField(row.Cells["Domain"].Value.ToString(), row.Cells["FieldName"].Value.ToString(), AuxData.sidcarWriteKey);
								text = document.OuterXml;
								// The changed attributes XML is written back only after the host
								// field is deleted.
								DVDProfilerAPI.SetGlobalSetting("SideCar", "Xattributes", text, AuxData.sidcarReadKey, AuxData.sidcarWriteKey);
								fieldlist.ClearSelection();
								removeIndex = row.Index;
							}
						}
					}
				}
				catch
				{
					MessageBox.Show("Error Deleting Custom Field - Please check Keys or Contact Plugin AUthor.");
				}
			}
			// The row is removed after the loop, so the collection being walked is not changed
			// while it is walked.
			if (removeIndex >= 0)
			{
				fieldlist.Rows.RemoveAt(removeIndex);
			}
		}

		/// <summary>
		/// Puts a bool true in every row's Flag cell. The first selected row, or row 0 if none, is
		/// selected again afterwards.
		/// </summary>
		private void flagAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int selectedIndex = 0;
			if (fieldlist.SelectedRows.Count > 0)
			{
				selectedIndex = fieldlist.SelectedRows[0].Index;
			}
			fieldlist.ClearSelection();
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (row != null)
				{
					((DataGridViewCheckBoxCell)row.Cells["Flag"]).Value = true;
				}
			}
			fieldlist.Rows[selectedIndex].Selected = true;
		}

		/// <summary>
		/// Same as flagAllToolStripMenuItem_Click, but writes false.
		/// </summary>
		private void unFlagAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int selectedIndex = 0;
			if (fieldlist.SelectedRows.Count > 0)
			{
				selectedIndex = fieldlist.SelectedRows[0].Index;
			}
			fieldlist.ClearSelection();
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (row != null)
				{
					((DataGridViewCheckBoxCell)row.Cells["Flag"]).Value = false;
				}
			}
			fieldlist.Rows[selectedIndex].Selected = true;
		}

		private void invertFlagsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			int selectedIndex = 0;
			if (fieldlist.SelectedRows.Count > 0)
			{
				selectedIndex = fieldlist.SelectedRows[0].Index;
			}
			fieldlist.ClearSelection();
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (row == null)
				{
					continue;
				}
				DataGridViewCheckBoxCell flagCell = (DataGridViewCheckBoxCell)row.Cells["Flag"];
				// Comparing the lowered text works whether the cell holds a bool or a
				// "true"/"false" string. Any other value is shown in a message box and left as it
				// is.
				if (flagCell.Value.ToString().ToLower() == "true")
				{
					flagCell.Value = false;
				}
				else if (flagCell.Value.ToString().ToLower() == "false")
				{
					flagCell.Value = true;
				}
				else
				{
					MessageBox.Show(flagCell.Value.ToString());
				}
			}
			fieldlist.Rows[selectedIndex].Selected = true;
		}

		/// <summary>
		/// Applies the box state to each row outside the SideCar domains, leaving the new row
		/// alone. DoEvents processes pending messages after each such row.
		/// </summary>
		private void otherplugins_CheckedChanged(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (!(row.Cells["Domain"].Value.ToString() == "SideCar" | row.Cells["Domain"].Value.ToString() == "SideCarUser"))
				{
					if (!row.IsNewRow)
					{
						row.Visible = ((CheckBox)sender).Checked;
					}
					Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// In edit mode SideCar rows follow the box alone. In entry mode they also need their Flag
		/// to read "true".
		/// </summary>
		private void showdefault_CheckedChanged(object sender, EventArgs e)
		{
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (row.Cells["Domain"].Value.ToString() == "SideCar" | row.Cells["Domain"].Value.ToString() == "SideCarUser")
				{
					if (mode == "edit")
					{
						if (!row.IsNewRow)
						{
							row.Visible = ((CheckBox)sender).Checked;
						}
					}
					else if (!row.IsNewRow)
					{
						row.Visible = ((CheckBox)sender).Checked & row.Cells["Flag"].Value.ToString().ToLower() == "true";
					}
					Application.DoEvents();
				}
			}
		}

		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			deleteSelectedToolStripMenuItem_Click(sender, e);
		}

		/// <summary>
		/// Reloads the grid and then reads the selected row again so the items grid matches it.
		/// </summary>
		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			refresh_Click(sender, e);
			fieldlist_SelectionChanged(sender, e);
		}

		/// <summary>
		/// Runs in two halves, each taking up to 50% of the progress bar. First every non-Pending
		/// row becomes a Field. Then, in entry mode, the SideCar values are written to the disc; in
		/// edit mode, flagged SideCar fields are registered as filters. Edit mode ends by storing
		/// the settings and attributes XML.
		/// </summary>
		public void saveChangesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			progressBar1.Value = 0;
			progressBar1.Maximum = 100;
			// Commits any open cell edit so its text is part of what is saved.
			fieldlist.CommitEdit(DataGridViewDataErrorContexts.Display);
			fieldlist.EndEdit();
			if (mode == "edit")
			{
				// Edit mode removes every existing filter registration before flagged fields are
				// registered again below.
				UnSetFilterTokens(ref AuxData.FilterTokens);
				AuxData.FilterTokens.Clear();
			}
			// RowCount includes the new row, so the array has one slot per grid row and Field
			// indexes match row indexes.
			CustomDataFields = new Field[fieldlist.RowCount];
			int processed = 0;
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (row.Cells["Status"].Value == (object)"Pending")
				{
					continue;
				}
				CustomDataFields[row.Index] = new Field();
				Field field = CustomDataFields[row.Index];
				// The grid's new row gets a Field with no values; its type is null, so no case of
				// the switch below matches it.
				if (row.Index != fieldlist.NewRowIndex)
				{
					field.Flagged = row.Cells["Flag"].Value.ToString().ToLower().Equals("true");
					field.Domain = string.Concat(row.Cells["Domain"].Value);
					field.FieldName = string.Concat(row.Cells["FieldName"].Value);
					field.SideCarType = string.Concat(row.Cells["Type"].Value);
					field.ReadReq = string.Concat(row.Cells["ReadKey"].Value);
					field.WriteReq = string.Concat(row.Cells["WriteKey"].Value);
					field.Backup = row.Cells["Backup"].Value.ToString().ToLower().Equals("true");
					field.Online = row.Cells["Online"].Value.ToString().ToLower().Equals("true");
					field.Caption = string.Concat(row.Cells["Caption"].Value);
					field.Status = string.Concat(row.Cells["Status"].Value);
					field.DropDown = false;
					// Only SideCar rows carry keys, the current value and a DataSource. Rows of
					// other plugins keep just their definition and SkipLoad.
					if (row.Cells["Domain"].Value.ToString() == "SideCar" | row.Cells["Domain"].Value.ToString() == "SideCarUser")
					{
						field.WriteKey = sidcarWriteKey;
						field.ReadKey = sidcarReadKey;
						field.SkipLoad = showdefault.Checked;
						field.CurrentValue = string.Concat(row.Cells["Contents"].Value);
						if (row.Cells["Contents"].Tag != null)
						{
							// A Tag that is not an ArrayList is replaced by the shared list for
							// this field or a [""] fallback, and the row's Tag is updated to
							// match.
							if (row.Cells["Contents"].Tag.GetType() == typeof(ArrayList))
							{
								field.DataSource = (ArrayList)row.Cells["Contents"].Tag;
							}
							else
							{
								ArrayList fallback = new ArrayList();
								fallback.Add("");
								field.DataSource = (ArrayList)GetGlobalDataSource(DVDProfilerAPI, field.Domain, field.FieldName, fallback);
								row.Cells["Contents"].Tag = field.DataSource;
							}
						}
						else
						{
							field.DropDown = false;
							field.DataSource = null;
						}
						// A picture chosen or cleared in entry mode is a Bitmap; it is stored as
						// JPEG bytes for the Image write below.
						if (row.Cells["Contents"].Value != null && row.Cells["Contents"].Value.GetType() == typeof(Bitmap))
						{
							field.imageBytes = AuxData.ImageToBytes((Bitmap)row.Cells["Contents"].Value, ImageFormat.Jpeg);
						}
					}
					else
					{
						field.SkipLoad = otherplugins.Checked;
					}
				}
				// Maps each type name to the host's numeric type code and marks the two dropdown
				// types.
				switch (field.SideCarType)
				{
				case "String":
					field.DropDown = false;
					field.InternalType = 2;
					break;
				case "String Dropdown":
					field.DropDown = true;
					field.InternalType = 2;
					break;
				case "Integer":
					field.DropDown = false;
					field.InternalType = 1;
					break;
				case "Integer Dropdown":
					field.DropDown = true;
					field.InternalType = 1;
					break;
				case "Boolean":
					field.DropDown = false;
					field.InternalType = 6;
					break;
				case "DateTime":
					field.DropDown = false;
					field.InternalType = 3;
					break;
				case "List":
					field.DropDown = false;
					field.InternalType = 7;
					break;
				case "Currency":
					field.DropDown = false;
					field.InternalType = 4;
					break;
				case "Image":
					field.DropDown = false;
					field.InternalType = 5;
					break;
				}
				processed++;
				// Integer division: with 10 rows, the 4th processed row sets 50 × 4 / 10 = 20.
				// Pending rows are not counted, so this half can end below 50.
				progressBar1.Value = 50 * processed / fieldlist.Rows.Count;
				progressBar1.BringToFront();
			}
			processed = 0;
			foreach (Field field in CustomDataFields)
			{
				if (field != null && field.Status != "Pending")
				{
					if (field.Domain == "SideCar" | field.Domain == "SideCarUser")
					{
						// Entry mode writes every SideCar value with the form's write key. Empty
						// Currency and Integer text is saved as 0. The Parse calls are not caught
						// here, so unparseable text stops the save at that field.
						if (mode == "entry")
						{
							switch (field.SideCarType)
							{
							case "Boolean":
								SourceDVD.SetCustomBool(field.Domain, field.FieldName, sidcarWriteKey, field.CurrentValue.ToLower().Equals("true"));
								break;
							case "Currency":
								// An empty value is saved as 0.
								SourceDVD.SetCustomCurrency(field.Domain, field.FieldName, sidcarWriteKey, field.CurrentValue == "" ? 0 : long.Parse(field.CurrentValue));
								break;
							case "DateTime":
								SourceDVD.SetCustomDateTime(field.Domain, field.FieldName, sidcarWriteKey, DateTime.Parse(field.CurrentValue));
								break;
							case "Image":
								if (field.imageBytes != null)
								{
									SourceDVD.SetCustomByteArray(field.Domain, field.FieldName, sidcarWriteKey, field.imageBytes);
								}
								break;
							case "Integer":
								SourceDVD.SetCustomInt(field.Domain, field.FieldName, sidcarWriteKey, field.CurrentValue == "" ? 0 : int.Parse(field.CurrentValue));
								break;
							case "Integer Dropdown":
								SourceDVD.SetCustomInt(field.Domain, field.FieldName, sidcarWriteKey, field.CurrentValue == "" ? 0 : int.Parse(field.CurrentValue));
								break;
							case "List":
								// A List field writes the items of its Tag list, not the single
								// text shown in the cell.
								if (field.DataSource != null)
								{
									ArrayList source = field.DataSource;
									string[] values = new string[source.Count];
									source.CopyTo(values, 0);
									SourceDVD.SetCustomStringArray(field.Domain, field.FieldName, sidcarWriteKey, values);
								}
								break;
							case "String":
								SourceDVD.SetCustomString(field.Domain, field.FieldName, sidcarWriteKey, field.CurrentValue);
								break;
							case "String Dropdown":
								SourceDVD.SetCustomString(field.Domain, field.FieldName, sidcarWriteKey, field.CurrentValue);
								break;
							}
						}
						else if (field.Flagged)
						{
							string token = "";
							switch (field.SideCarType)
							{
							case "List":
								token = DVDProfilerAPI.SetCustomFieldFilterableA(field.Caption, 4, new string[1] { "Equals" }, field.DataSource.ToArray());
								AuxData.FilterTokens.Add(field.Domain + "." + field.FieldName, token);
								break;
							case "String Dropdown":
								token = DVDProfilerAPI.SetCustomFieldFilterableA(field.Caption, 4, new string[1] { "Equals" }, field.DataSource.ToArray());
								AuxData.FilterTokens.Add(field.Domain + "." + field.FieldName, token);
								break;
							case "Integer Dropdown":
								token = DVDProfilerAPI.SetCustomFieldFilterableA(field.Caption, 4, new string[1] { "Equals" }, field.DataSource.ToArray());
								AuxData.FilterTokens.Add(field.Domain + "." + field.FieldName, token);
								break;
							default:
								// Image fields are never made filterable.
								if (field.InternalType != (int)dpFieldDataType.dpImage)
								{
									token = DVDProfilerAPI.SetCustomFieldFilterable(field.Domain, field.FieldName, AuxData.sidcarReadKey, field.Caption);
									AuxData.FilterTokens.Add(field.Domain + "." + field.FieldName, token);
								}
								break;
							}
						}
					}
				}
				processed++;
				// Second half: with 10 slots, processed = 10 gives 50 + 50 × 10 / 10 = 100. Null
				// slots still count here.
				progressBar1.Value = 50 + 50 * processed / CustomDataFields.Length;
				progressBar1.BringToFront();
			}
			// Edit mode keeps the three check box choices in AuxData and saves the whole field
			// array as the Xattributes XML.
			if (mode == "edit")
			{
				AuxData.showOther = otherplugins.Checked;
				AuxData.showSideCar = showdefault.Checked;
				AuxData.useGUICaption = useGUICaption.Checked;
				string attributesXml = CustomFields.MakeAttributesXML(CustomDataFields, true);
				DVDProfilerAPI.SetGlobalSetting("SideCar", "Xattributes", attributesXml, "", "protectedWrite");
			}
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			save_Click(sender, e);
		}

		/// <summary>
		/// Builds a &lt;DataSource&gt; block with one &lt;Item&gt; line per grid row, each line
		/// starting with prefix. Null cells become empty items. Values are escaped for XML.
		/// </summary>
		public static string MakeXMLDataSource(string prefix, ref DataGridView fieldlist)
		{
			string text = "";
			text = text + prefix + "<DataSource>\r\n";
			foreach (DataGridViewRow row in fieldlist.Rows)
			{
				if (row.Cells["Items"].Value == null)
				{
					text = text + prefix + "  <Item></Item>\r\n";
				}
				else
				{
					text = text + prefix + "  <Item>" + System.Security.SecurityElement.Escape(row.Cells["Items"].Value.ToString()) + "</Item>\r\n";
				}
			}
			text = text + prefix + "</DataSource>\r\n";
			return text;
		}

		/// <summary>
		/// Puts each row's first cell into an array, using "" for null cells. That includes the
		/// grid's empty new row when adding rows is allowed.
		/// </summary>
		public static object MakeDataSource(ref DataGridView fieldarraydata)
		{
			ArrayList list = new ArrayList();
			foreach (DataGridViewRow row in fieldarraydata.Rows)
			{
				if (row.Cells[0].Value == null)
				{
					list.Add("");
				}
				else
				{
					list.Add(row.Cells[0].Value);
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Switches the selected image to actual size and sets the row height to the image's
		/// content height. A row must be selected.
		/// </summary>
		private void imageNormalToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows[0].Cells["Contents"].GetType() == typeof(DataGridViewImageCell))
			{
				((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ImageLayout = DataGridViewImageCellLayout.Normal;
				fieldlist.SelectedRows[0].Height = ((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ContentBounds.Height;
			}
		}

		private void imageStretchToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows[0].Cells["Contents"].GetType() == typeof(DataGridViewImageCell))
			{
				((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ImageLayout = DataGridViewImageCellLayout.Stretch;
				fieldlist.SelectedRows[0].Height = ((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ContentBounds.Height;
			}
		}

		private void imageZoomToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows[0].Cells["Contents"].GetType() == typeof(DataGridViewImageCell))
			{
				((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ImageLayout = DataGridViewImageCellLayout.Zoom;
				fieldlist.SelectedRows[0].Height = ((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ContentBounds.Height;
			}
		}

		private void imagePreviewToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows[0].Cells["Contents"].GetType() == typeof(DataGridViewImageCell))
			{
				// The file name is a relative path, so the file lands in the current directory and
				// each preview overwrites the last one.
				Image image = (Bitmap)fieldlist.SelectedRows[0].Cells["Contents"].Value;
				image.Save("SideCar_Temp_Image.jpg");
				Process process = new Process();
				process.StartInfo.FileName = "SideCar_Temp_Image.jpg";
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.Verb = "open";
				process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				// Mono's shell execute finds xdg-open but never runs it, so on Unix it is started
				// directly.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
				{
					process.StartInfo.Arguments = process.StartInfo.FileName;
					process.StartInfo.FileName = "xdg-open";
					process.StartInfo.UseShellExecute = false;
				}
				process.Start();
			}
		}

		/// <summary>
		/// Puts a 16 × 16 blank bitmap in the cell, which the next save writes as JPEG bytes.
		/// </summary>
		private void clearImageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows[0].Cells["Contents"].GetType() == typeof(DataGridViewImageCell))
			{
				((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).Value = new Bitmap(16, 16);
			}
		}

		/// <summary>
		/// Returns the image to Zoom and the row to the height of a new, default row.
		/// </summary>
		private void defaultToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (fieldlist.SelectedRows[0].Cells["Contents"].GetType() == typeof(DataGridViewImageCell))
			{
				((DataGridViewImageCell)fieldlist.SelectedRows[0].Cells["Contents"]).ImageLayout = DataGridViewImageCellLayout.Zoom;
				DataGridViewRow defaultRow = new DataGridViewRow();
				fieldlist.SelectedRows[0].Height = defaultRow.Height;
			}
		}

		/// <summary>
		/// Clears the Xattributes setting and rebuilds it from AuxData defaults with one "First
		/// Last" name per host user. It then rebuilds the shared data sources and reloads the grid,
		/// moving the progress bar to 0, 75 and 100.
		/// </summary>
		private void resetToDefaultsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			progressBar1.Value = 0;
			DVDProfilerAPI.SetGlobalSetting("SideCar", "Xattributes", "", "", "protectedWrite");
			int[] userIds = (int[])DVDProfilerAPI.GetUserIDs(false, false, false);
			ArrayList users = new ArrayList();
			foreach (int userId in userIds)
			{
				IDVDProfilerUser userByID = DVDProfilerAPI.GetUserByID(userId);
				users.Add(userByID.GetFirstName() + " " + userByID.GetLastName());
			}
			AuxData auxData = new AuxData();
			string text = auxData.SetupDefaultAttrutes(users);
			DVDProfilerAPI.SetGlobalSetting("SideCar", "Xattributes", text, "", "protectedWrite");
			AuxData.RebuildGlobalDataSources(DVDProfilerAPI, ref AuxData.datasources);
			progressBar1.Value = 75;
			LoadFieldArray(SourceDVD, DVDProfilerAPI);
			progressBar1.Value = 100;
			fieldlist_SelectionChanged(sender, e);
		}

		/// <summary>
		/// Removes every non-empty stored token, then replaces the caller's list with a new empty
		/// SortedList through ref. It also removes the "Domain.FieldName" filter for every SideCar
		/// or SideCarUser field in the host definitions, so filters without a stored token go too.
		/// </summary>
		private void UnSetFilterTokens(ref SortedList filtertokens)
		{
			for (int i = 0; i < filtertokens.Count; i++)
			{
				string text = filtertokens.GetByIndex(i).ToString();
				if (!string.IsNullOrEmpty(text))
				{
					DVDProfilerAPI.RemoveCustomFilterField(text);
				}
			}
			filtertokens = new SortedList();
			XmlDocument document = new XmlDocument();
			string definitions = DVDProfilerAPI.GetCustomDVDFieldDefinitions();
			if (string.IsNullOrEmpty(definitions))
			{
				return;
			}
			document.LoadXml(definitions);
			XmlNodeList nodes = document.SelectNodes("CustomPluginDataDefinitions/FieldDomain/Field");
			if (nodes == null)
			{
				return;
			}
			foreach (XmlNode node in nodes)
			{
				string domainId = node.ParentNode.Attributes["ID"].Value ?? "";
				string fieldName = node.Attributes["FieldName"].Value ?? "";
				if (domainId == "SideCar" | domainId == "SideCarUser")
				{
					DVDProfilerAPI.RemoveCustomFilterField(domainId + "." + fieldName);
				}
			}
		}

		/// <summary>
		/// Written to AuxData at once, without waiting for a save.
		/// </summary>
		private void useGUICaption_CheckedChanged(object sender, EventArgs e)
		{
			AuxData.useGUICaption = useGUICaption.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The column Names set here are the keys of every Cells["..."] lookup in
		/// this class. The Status column is read-only, so status changes come only from code.
		/// otherplugins and showdefault start checked with their handlers attached, and the
		/// constructor then turns otherplugins off. dateover stays visible until Load hides it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.fieldlist = new DataGridView();
			this.Flag = new DataGridViewCheckBoxColumn();
			this.Status = new DataGridViewComboBoxColumn();
			this.Domain = new DataGridViewTextBoxColumn();
			this.FieldName = new DataGridViewTextBoxColumn();
			this.Caption = new DataGridViewTextBoxColumn();
			this.Type = new DataGridViewComboBoxColumn();
			this.Contents = new DataGridViewComboBoxColumn();
			this.ReadKey = new DataGridViewTextBoxColumn();
			this.WriteKey = new DataGridViewTextBoxColumn();
			this.Backup = new DataGridViewCheckBoxColumn();
			this.Online = new DataGridViewCheckBoxColumn();
			this.pictureBox1 = new PictureBox();
			this.fieldarraydata = new DataGridView();
			this.Items = new DataGridViewTextBoxColumn();
			this.itemsLabel = new Label();
			this.openFileDialog1 = new OpenFileDialog();
			this.menuStrip1 = new MenuStrip();
			this.fileToolStripMenuItem = new ToolStripMenuItem();
			this.refreshToolStripMenuItem = new ToolStripMenuItem();
			this.saveChangesToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this.exitToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.resetToDefaultsToolStripMenuItem = new ToolStripMenuItem();
			this.flagToolStripMenuItem = new ToolStripMenuItem();
			this.flagAllToolStripMenuItem = new ToolStripMenuItem();
			this.unFlagAllToolStripMenuItem = new ToolStripMenuItem();
			this.invertFlagsToolStripMenuItem = new ToolStripMenuItem();
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.toolStripMenuItem1 = new ToolStripMenuItem();
			this.otherplugins = new CheckBox();
			this.showdefault = new CheckBox();
			this.contextMenuStrip2 = new ContextMenuStrip(this.components);
			this.defaultToolStripMenuItem = new ToolStripMenuItem();
			this.imageNormalToolStripMenuItem = new ToolStripMenuItem();
			this.imageStretchToolStripMenuItem = new ToolStripMenuItem();
			this.imageZoomToolStripMenuItem = new ToolStripMenuItem();
			this.imagePreviewToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripSeparator3 = new ToolStripSeparator();
			this.clearImageToolStripMenuItem = new ToolStripMenuItem();
			this.progressBar1 = new ProgressBar();
			this.textover = new TextBox();
			this.dateover = new DateTimePicker();
			this.useGUICaption = new CheckBox();
			((ISupportInitialize)this.fieldlist).BeginInit();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			((ISupportInitialize)this.fieldarraydata).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.contextMenuStrip2.SuspendLayout();
			this.SuspendLayout();
			// 
			// fieldlist
			// 
			this.fieldlist.AllowUserToDeleteRows = false;
			this.fieldlist.AllowUserToResizeRows = false;
			this.fieldlist.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.fieldlist.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.fieldlist.BackgroundColor = SystemColors.ControlLight;
			this.fieldlist.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.fieldlist.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Flag,
				this.Status,
				this.Domain,
				this.FieldName,
				this.Caption,
				this.Type,
				this.Contents,
				this.ReadKey,
				this.WriteKey,
				this.Backup,
				this.Online
			});
			this.fieldlist.Location = new Point(3, 53);
			this.fieldlist.MultiSelect = false;
			this.fieldlist.Name = "fieldlist";
			this.fieldlist.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.fieldlist.Size = new Size(961, 243);
			this.fieldlist.TabIndex = 0;
			this.fieldlist.DataError += new DataGridViewDataErrorEventHandler(this.fieldlist_DataError);
			// 
			// Flag
			// 
			this.Flag.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.Flag.FalseValue = "false";
			this.Flag.HeaderText = "Flag";
			this.Flag.Name = "Flag";
			this.Flag.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Flag.TrueValue = "true";
			this.Flag.Width = 52;
			// 
			// Status
			// 
			this.Status.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.Status.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
			this.Status.HeaderText = "Status";
			this.Status.Items.AddRange(new object[]
			{
				"Read/Write",
				"Read Only",
				"Locked",
				"Pending"
			});
			this.Status.Name = "Status";
			this.Status.ReadOnly = true;
			this.Status.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Status.Width = 62;
			// 
			// Domain
			// 
			this.Domain.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.Domain.HeaderText = "Plugin Domain";
			this.Domain.Name = "Domain";
			this.Domain.Width = 92;
			// 
			// FieldName
			// 
			this.FieldName.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.FieldName.HeaderText = "Field Name";
			this.FieldName.Name = "FieldName";
			this.FieldName.Width = 78;
			// 
			// Caption
			// 
			this.Caption.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.Caption.HeaderText = "GUI Caption";
			this.Caption.Name = "Caption";
			this.Caption.Width = 83;
			// 
			// Type
			// 
			this.Type.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.Type.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
			this.Type.HeaderText = "Field Type  ";
			this.Type.Items.AddRange(new object[]
			{
				"Boolean",
				"Currency",
				"DateTime",
				"Image",
				"Integer",
				"Integer Dropdown",
				"List",
				"String",
				"String Dropdown"
			});
			this.Type.Name = "Type";
			this.Type.Resizable = DataGridViewTriState.True;
			this.Type.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Type.Width = 80;
			// 
			// Contents
			// 
			this.Contents.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.Contents.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
			this.Contents.FillWeight = 86.20689F;
			this.Contents.HeaderText = "Field Value or Image";
			this.Contents.Name = "Contents";
			this.Contents.Resizable = DataGridViewTriState.True;
			this.Contents.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Contents.Width = 91;
			// 
			// ReadKey
			// 
			this.ReadKey.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.ReadKey.FillWeight = 86.20689F;
			this.ReadKey.HeaderText = "Read Key Required";
			this.ReadKey.Name = "ReadKey";
			this.ReadKey.Width = 114;
			// 
			// WriteKey
			// 
			this.WriteKey.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
			this.WriteKey.FillWeight = 86.20689F;
			this.WriteKey.HeaderText = "Write Key Required";
			this.WriteKey.Name = "WriteKey";
			this.WriteKey.Width = 114;
			// 
			// Backup
			// 
			this.Backup.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.Backup.FillWeight = 155.1724F;
			this.Backup.HeaderText = "Backup?";
			this.Backup.Name = "Backup";
			this.Backup.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Backup.Width = 75;
			// 
			// Online
			// 
			this.Online.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
			this.Online.FillWeight = 86.20689F;
			this.Online.HeaderText = "Online?";
			this.Online.Name = "Online";
			this.Online.SortMode = DataGridViewColumnSortMode.Automatic;
			this.Online.Width = 68;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox1.Location = new Point(915, 411);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(43, 47);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.UseWaitCursor = true;
			// 
			// fieldarraydata
			// 
			this.fieldarraydata.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.fieldarraydata.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.fieldarraydata.BackgroundColor = SystemColors.ControlLight;
			this.fieldarraydata.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.fieldarraydata.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Items
			});
			this.fieldarraydata.Location = new Point(0, 330);
			this.fieldarraydata.Name = "fieldarraydata";
			this.fieldarraydata.Size = new Size(964, 128);
			this.fieldarraydata.TabIndex = 12;
			// 
			// Items
			// 
			this.Items.HeaderText = "Items";
			this.Items.Name = "Items";
			// 
			// itemsLabel
			// 
			this.itemsLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.itemsLabel.AutoSize = true;
			this.itemsLabel.BackColor = SystemColors.ButtonFace;
			this.itemsLabel.BorderStyle = BorderStyle.FixedSingle;
			this.itemsLabel.FlatStyle = FlatStyle.System;
			this.itemsLabel.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.itemsLabel.Location = new Point(12, 304);
			this.itemsLabel.Name = "itemsLabel";
			this.itemsLabel.Size = new Size(95, 18);
			this.itemsLabel.TabIndex = 14;
			this.itemsLabel.Text = "Field List Data";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// menuStrip1
			// 
			this.menuStrip1.AutoSize = false;
			this.menuStrip1.BackColor = SystemColors.Menu;
			this.menuStrip1.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.menuStrip1.Items.AddRange(new ToolStripItem[]
			{
				this.fileToolStripMenuItem,
				this.flagToolStripMenuItem
			});
			this.menuStrip1.Location = new Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new Size(970, 25);
			this.menuStrip1.TabIndex = 17;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
			{
				this.refreshToolStripMenuItem,
				this.saveChangesToolStripMenuItem,
				this.toolStripSeparator2,
				this.exitToolStripMenuItem,
				this.toolStripSeparator1,
				this.resetToDefaultsToolStripMenuItem
			});
			this.fileToolStripMenuItem.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new Size(39, 21);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// refreshToolStripMenuItem
			// 
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			this.refreshToolStripMenuItem.Size = new Size(172, 24);
			this.refreshToolStripMenuItem.Text = "Refresh";
			this.refreshToolStripMenuItem.Click += new EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// saveChangesToolStripMenuItem
			// 
			this.saveChangesToolStripMenuItem.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.saveChangesToolStripMenuItem.Name = "saveChangesToolStripMenuItem";
			this.saveChangesToolStripMenuItem.Size = new Size(172, 24);
			this.saveChangesToolStripMenuItem.Text = "Save Changes";
			this.saveChangesToolStripMenuItem.Click += new EventHandler(this.saveChangesToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(169, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Font = new Font("Segoe UI", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new Size(172, 24);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(169, 6);
			// 
			// resetToDefaultsToolStripMenuItem
			// 
			this.resetToDefaultsToolStripMenuItem.Font = new Font("Segoe UI", 9.75F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
			this.resetToDefaultsToolStripMenuItem.Name = "resetToDefaultsToolStripMenuItem";
			this.resetToDefaultsToolStripMenuItem.Size = new Size(172, 24);
			this.resetToDefaultsToolStripMenuItem.Text = "Reset To Defaults";
			this.resetToDefaultsToolStripMenuItem.Click += new EventHandler(this.resetToDefaultsToolStripMenuItem_Click);
			// 
			// flagToolStripMenuItem
			// 
			this.flagToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[]
			{
				this.flagAllToolStripMenuItem,
				this.unFlagAllToolStripMenuItem,
				this.invertFlagsToolStripMenuItem
			});
			this.flagToolStripMenuItem.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.flagToolStripMenuItem.Name = "flagToolStripMenuItem";
			this.flagToolStripMenuItem.Size = new Size(44, 21);
			this.flagToolStripMenuItem.Text = "Flag";
			// 
			// flagAllToolStripMenuItem
			// 
			this.flagAllToolStripMenuItem.Name = "flagAllToolStripMenuItem";
			this.flagAllToolStripMenuItem.Size = new Size(142, 22);
			this.flagAllToolStripMenuItem.Text = "Flag All";
			this.flagAllToolStripMenuItem.Click += new EventHandler(this.flagAllToolStripMenuItem_Click);
			// 
			// unFlagAllToolStripMenuItem
			// 
			this.unFlagAllToolStripMenuItem.Name = "unFlagAllToolStripMenuItem";
			this.unFlagAllToolStripMenuItem.Size = new Size(142, 22);
			this.unFlagAllToolStripMenuItem.Text = "UnFlag All";
			this.unFlagAllToolStripMenuItem.Click += new EventHandler(this.unFlagAllToolStripMenuItem_Click);
			// 
			// invertFlagsToolStripMenuItem
			// 
			this.invertFlagsToolStripMenuItem.Name = "invertFlagsToolStripMenuItem";
			this.invertFlagsToolStripMenuItem.Size = new Size(142, 22);
			this.invertFlagsToolStripMenuItem.Text = "Invert Flags";
			this.invertFlagsToolStripMenuItem.Click += new EventHandler(this.invertFlagsToolStripMenuItem_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[]
			{
				this.toolStripMenuItem1
			});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new Size(155, 26);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new Size(154, 22);
			this.toolStripMenuItem1.Text = "Delete Selected";
			this.toolStripMenuItem1.Click += new EventHandler(this.deleteSelectedToolStripMenuItem_Click);
			// 
			// otherplugins
			// 
			this.otherplugins.AutoSize = true;
			this.otherplugins.Checked = true;
			this.otherplugins.CheckState = CheckState.Checked;
			this.otherplugins.Location = new Point(94, 5);
			this.otherplugins.Name = "otherplugins";
			this.otherplugins.Size = new Size(119, 17);
			this.otherplugins.TabIndex = 19;
			this.otherplugins.Text = "Show Other Plugins";
			this.otherplugins.UseVisualStyleBackColor = true;
			this.otherplugins.CheckedChanged += new EventHandler(this.otherplugins_CheckedChanged);
			// 
			// showdefault
			// 
			this.showdefault.AutoSize = true;
			this.showdefault.Checked = true;
			this.showdefault.CheckState = CheckState.Checked;
			this.showdefault.Location = new Point(219, 5);
			this.showdefault.Name = "showdefault";
			this.showdefault.Size = new Size(123, 17);
			this.showdefault.TabIndex = 20;
			this.showdefault.Text = "Show SideCar Fields";
			this.showdefault.UseVisualStyleBackColor = true;
			this.showdefault.CheckedChanged += new EventHandler(this.showdefault_CheckedChanged);
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new ToolStripItem[]
			{
				this.defaultToolStripMenuItem,
				this.imageNormalToolStripMenuItem,
				this.imageStretchToolStripMenuItem,
				this.imageZoomToolStripMenuItem,
				this.imagePreviewToolStripMenuItem,
				this.toolStripSeparator3,
				this.clearImageToolStripMenuItem
			});
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new Size(152, 142);
			// 
			// defaultToolStripMenuItem
			// 
			this.defaultToolStripMenuItem.Name = "defaultToolStripMenuItem";
			this.defaultToolStripMenuItem.Size = new Size(151, 22);
			this.defaultToolStripMenuItem.Text = "Default";
			this.defaultToolStripMenuItem.Click += new EventHandler(this.defaultToolStripMenuItem_Click);
			// 
			// imageNormalToolStripMenuItem
			// 
			this.imageNormalToolStripMenuItem.Name = "imageNormalToolStripMenuItem";
			this.imageNormalToolStripMenuItem.Size = new Size(151, 22);
			this.imageNormalToolStripMenuItem.Text = "Image Normal";
			this.imageNormalToolStripMenuItem.Click += new EventHandler(this.imageNormalToolStripMenuItem_Click);
			// 
			// imageStretchToolStripMenuItem
			// 
			this.imageStretchToolStripMenuItem.Name = "imageStretchToolStripMenuItem";
			this.imageStretchToolStripMenuItem.Size = new Size(151, 22);
			this.imageStretchToolStripMenuItem.Text = "Image Stretch";
			this.imageStretchToolStripMenuItem.Click += new EventHandler(this.imageStretchToolStripMenuItem_Click);
			// 
			// imageZoomToolStripMenuItem
			// 
			this.imageZoomToolStripMenuItem.Name = "imageZoomToolStripMenuItem";
			this.imageZoomToolStripMenuItem.Size = new Size(151, 22);
			this.imageZoomToolStripMenuItem.Text = "Image Zoom";
			this.imageZoomToolStripMenuItem.Click += new EventHandler(this.imageZoomToolStripMenuItem_Click);
			// 
			// imagePreviewToolStripMenuItem
			// 
			this.imagePreviewToolStripMenuItem.Name = "imagePreviewToolStripMenuItem";
			this.imagePreviewToolStripMenuItem.Size = new Size(151, 22);
			this.imagePreviewToolStripMenuItem.Text = "Image Preview";
			this.imagePreviewToolStripMenuItem.Click += new EventHandler(this.imagePreviewToolStripMenuItem_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new Size(148, 6);
			// 
			// clearImageToolStripMenuItem
			// 
			this.clearImageToolStripMenuItem.Name = "clearImageToolStripMenuItem";
			this.clearImageToolStripMenuItem.Size = new Size(151, 22);
			this.clearImageToolStripMenuItem.Text = "Clear Image";
			this.clearImageToolStripMenuItem.Click += new EventHandler(this.clearImageToolStripMenuItem_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.progressBar1.Location = new Point(3, 30);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new Size(961, 17);
			this.progressBar1.TabIndex = 21;
			// 
			// textover
			// 
			this.textover.Location = new Point(146, 302);
			this.textover.Name = "textover";
			this.textover.Size = new Size(151, 20);
			this.textover.TabIndex = 22;
			this.textover.Visible = false;
			// 
			// dateover
			// 
			this.dateover.Location = new Point(486, 304);
			this.dateover.Name = "dateover";
			this.dateover.Size = new Size(200, 20);
			this.dateover.TabIndex = 23;
			// 
			// useGUICaption
			// 
			this.useGUICaption.AutoSize = true;
			this.useGUICaption.Checked = true;
			this.useGUICaption.CheckState = CheckState.Checked;
			this.useGUICaption.Location = new Point(348, 5);
			this.useGUICaption.Name = "useGUICaption";
			this.useGUICaption.Size = new Size(162, 17);
			this.useGUICaption.TabIndex = 24;
			this.useGUICaption.Text = "Use GUI Caption in DP_Vars";
			this.useGUICaption.UseVisualStyleBackColor = true;
			this.useGUICaption.CheckedChanged += new EventHandler(this.useGUICaption_CheckedChanged);
			// 
			// HtmlData
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.GradientInactiveCaption;
			this.ClientSize = new Size(970, 470);
			this.Controls.Add(this.fieldlist);
			this.Controls.Add(this.useGUICaption);
			this.Controls.Add(this.dateover);
			this.Controls.Add(this.textover);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.showdefault);
			this.Controls.Add(this.otherplugins);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.itemsLabel);
			this.Controls.Add(this.fieldarraydata);
			this.Controls.Add(this.pictureBox1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "HtmlData";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "SidCar - Custom Fields Manager";
			this.TransparencyKey = SystemColors.GradientActiveCaption;
			((ISupportInitialize)this.fieldlist).EndInit();
			((ISupportInitialize)this.pictureBox1).EndInit();
			((ISupportInitialize)this.fieldarraydata).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.contextMenuStrip2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
