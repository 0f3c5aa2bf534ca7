/*
 * The modal list that LcdDataItemEditor opens by name: it lists the items of the data service.
 * Choosing one (double-click or OK) puts it in value and closes; closing any other way leaves value
 * as the item the dialog was given.
 */
using System;
using System.Windows.Forms;
using LcdStudio.CoreInterfaces;

namespace CorePlugins.Gui
{
	public class LcdDataItemSelector : Form
	{
		public LcdDataItem value;
		private ListBox _Items = new ListBox();
		private Button _Ok = new Button();

		public LcdDataItemSelector(LcdDataItem item)
		{
			value = item;
			Text = "Data Item";
			_Items.Dock = DockStyle.Fill;
			_Items.Sorted = true;
			IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
			if (data != null)
			{
				foreach (string key in data.Keys)
				{
					LcdDataItem i = data.GetItem(key);
					if (i != null)
						_Items.Items.Add(i);
				}
			}
			_Items.SelectedItem = item;
			_Items.DoubleClick += new EventHandler(Choose);
			_Ok.Text = "OK";
			_Ok.Dock = DockStyle.Bottom;
			_Ok.Click += new EventHandler(Choose);
			Controls.Add(_Items);
			Controls.Add(_Ok);
		}

		private void Choose(object sender, EventArgs e)
		{
			if (_Items.SelectedItem != null)
			{
				value = (LcdDataItem)_Items.SelectedItem;
				DialogResult = DialogResult.OK;
			}
		}
	}
}
