using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms.Design;

namespace System.Windows.Forms.PropertyGridInternal
{
	/// <summary>
	/// Test-only stand-in for the property grid's entry: the drop-down editors open only for a
	/// provider of this full type name. It answers IWindowsFormsEditorService and picks entry Pick
	/// as a user's click would (or types Text into a text box); Pick -1 closes without choosing.
	/// </summary>
	public class PropertyDescriptorGridEntry : IServiceProvider, IWindowsFormsEditorService, ITypeDescriptorContext
	{
		public int Pick = -1;
		public string Text;
		public object Widget;

		public object GetService(Type serviceType)
		{
			return serviceType == typeof(IWindowsFormsEditorService) ? this : null;
		}

		public void DropDownControl(Control control)
		{
			ListBox list = control as ListBox;
			if (list != null && Pick >= 0)
			{
				list.SelectedIndex = Pick;
				control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
			}
			else if (list == null && Text != null)
				control.Text = Text;
		}

		public void CloseDropDown()
		{
		}

		public DialogResult ShowDialog(Form dialog)
		{
			if (Pick >= 0)
			{
				dialog.Show();
				foreach (Control c in dialog.Controls)
				{
					if (c is ListBox)
						((ListBox)c).SelectedIndex = Pick;
				}
				foreach (Control c in dialog.Controls)
				{
					if (c is Button)
						((Button)c).PerformClick();
				}
			}
			dialog.Close();
			return dialog.DialogResult;
		}

		public IContainer Container
		{
			get { return null; }
		}

		public object Instance
		{
			get { return Widget; }
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get { return null; }
		}

		public bool OnComponentChanging()
		{
			return true;
		}

		public void OnComponentChanged()
		{
		}
	}
}
