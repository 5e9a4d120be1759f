using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace SideCar.Tests
{
	/// <summary>
	/// Plays the user at the plug-in's windows. A timer on the window's own message loop answers
	/// message boxes and other dialogs, and runs each step against the open HtmlData window; when
	/// the steps are done it closes the window.
	/// </summary>
	class WindowDriver
	{
		readonly Queue<Action<HtmlData>> steps = new Queue<Action<HtmlData>>();
		public readonly List<string> Messages = new List<string>();
		public Func<Form, bool> Dialog = f => false;
		public string Answer = "Yes";
		Exception error;

		public WindowDriver Then(Action<HtmlData> step)
		{
			steps.Enqueue(step);
			return this;
		}

		/// <summary>
		/// Two timers: a timer's Tick does not run again while it is still running, and a step may
		/// open a modal dialog, so another timer answers the dialogs.
		/// </summary>
		public void Run(Action open)
		{
			DateTime deadline = DateTime.Now.AddSeconds(30);
			Timer stepper = new Timer { Interval = 100 };
			Timer answerer = new Timer { Interval = 100 };
			stepper.Tick += delegate { Step(); };
			answerer.Tick += delegate { AnswerDialogs(deadline); };
			stepper.Start();
			answerer.Start();
			try
			{
				open();
			}
			finally
			{
				stepper.Dispose();
				answerer.Dispose();
			}
			if (error != null)
				throw new Exception("a step failed; messages: " + string.Join(" | ", Messages), error);
		}

		static List<Form> Shown()
		{
			return Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
		}

		void AnswerDialogs(DateTime deadline)
		{
			List<Form> open = Shown();
			if (DateTime.Now > deadline)
			{
				error = error ?? new TimeoutException("still open: " + string.Join(", ", open.Select(f => f.GetType().Name + " " + f.Text)));
				open.ForEach(f => f.Close());
				return;
			}
			foreach (Form f in open.Where(f => !(f is HtmlData)))
			{
				if (Dialog(f))
					return;
				if (f.GetType().Name == "MessageBoxForm")
				{
					Messages.Add(f.Text + ": " + Get<string>(f, "msgbox_text"));
					Button answer = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text == Answer) ?? f.Controls.OfType<Button>().First();
					answer.PerformClick();
					return;
				}
			}
		}

		void Step()
		{
			HtmlData window = Shown().OfType<HtmlData>().FirstOrDefault(w => w.Enabled);
			if (window == null)
				return;
			try
			{
				if (steps.Count > 0)
					steps.Dequeue()(window);
				else
					window.Close();
			}
			catch (Exception ex)
			{
				error = ex;
				steps.Clear();
				window.Close();
			}
		}

		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		static void Raise(Control control, string method, EventArgs args)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
		}

		public static DataGridViewRow Row(HtmlData window, string caption)
		{
			return window.fieldlist.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Caption"].Value == caption);
		}

		/// <summary>
		/// A click on a cell: it becomes current (left button), then the grid's MouseClick.
		/// </summary>
		public static void Click(DataGridView grid, DataGridViewCell cell, MouseButtons button, bool twice = false)
		{
			if (button == MouseButtons.Left)
				grid.CurrentCell = cell;
			Rectangle r = grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
			MouseEventArgs args = new MouseEventArgs(button, twice ? 2 : 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
			Raise(grid, "OnMouseClick", args);
			if (twice)
				Raise(grid, "OnMouseDoubleClick", args);
		}

		public static void MouseLeave(Control control)
		{
			Cursor.Position = Point.Empty;
			Raise(control, "OnMouseLeave", EventArgs.Empty);
		}

		public static void Menu(ToolStripItemCollection items, string text)
		{
			foreach (ToolStripItem item in items)
			{
				if (item.Text == text)
				{
					item.PerformClick();
					return;
				}
				ToolStripMenuItem menu = item as ToolStripMenuItem;
				if (menu != null && menu.DropDownItems.Count > 0 && menu.DropDownItems.Cast<ToolStripItem>().Any(i => i.Text == text))
				{
					Menu(menu.DropDownItems, text);
					return;
				}
			}
			throw new ArgumentException("no menu item " + text);
		}
	}
}
