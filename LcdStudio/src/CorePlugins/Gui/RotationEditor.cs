/*
 * Offers a drop-down list of the four right-angle rotations for the Rotation property. UIListBox
 * closes the drop-down when clicked, and sets valid when it is closed by a click or by Return.
 * RotationEditor takes the selected entry only when valid is set, so closing the list any other
 * way keeps the old value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace CorePlugins.Gui
{
	public class UIListBox : ListBox
	 {
		 // inherited ListBox with a small modification; bool valid will be true when close was caused by using the mouse (to your liking) 
		public bool valid; 
		private IWindowsFormsEditorService i;
		public UIListBox(IWindowsFormsEditorService s)
		{
			i = s;

		}
		/// <summary>
		/// Return is reported as not being an input key, so the drop-down host handles it, with
		/// valid already set.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				valid = true;
				return false;
			}
			else
				return base.IsInputKey(keyData);
		}
		protected override void OnClick(EventArgs e)
		{
			valid = true;
			i.CloseDropDown();
		}
	}

	// Rotation Editor, switches between 0, 90, 180 and 270 degrees
	public class RotationEditor : UITypeEditor 
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// select Dropdown
			return UITypeEditorEditStyle.DropDown;
		}   
		
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			if (provider != null) 
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				// The list opens only when the provider's full type name matches the property
				// grid's own entry type; otherwise the value comes back unchanged.
				if (edSvc!=null && provider.GetType().FullName == "System.Windows.Forms.PropertyGridInternal.PropertyDescriptorGridEntry")
				{
			
					UIListBox ctrl = new UIListBox(edSvc);

					ctrl.Items.Add("0");
					ctrl.Items.Add("90");
					ctrl.Items.Add("180");
					ctrl.Items.Add("270");
			
					// A value other than 0, 90, 180 or 270 leaves nothing selected; for example,
					// 45 opens with no selection.
					int iValue =(int)value;
					if (iValue ==0)
						ctrl.SelectedIndex = 0;
					if (iValue ==90)
						ctrl.SelectedIndex = 1;
					if (iValue ==180)
						ctrl.SelectedIndex = 2;
					if (iValue ==270)
						ctrl.SelectedIndex = 3;
			
					ctrl.BorderStyle = BorderStyle.None;
					edSvc.DropDownControl(ctrl);

					if (ctrl.SelectedIndices.Count == 1 && ctrl.valid) 
					{
						switch (ctrl.SelectedIndex)
						{
							case 0 :
								value = 0;
								break;
							case 1:
								value = 90;
								break;
							case 2:
								value = 180;
								break;
							case 3:
								value = 270;
								break;
						}
					}
					edSvc.CloseDropDown();
				}
			}

			return value;
		}   


	}
}
