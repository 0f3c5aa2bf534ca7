/*
 * Lets the property grid choose a data item in a modal dialog. The selector form is created by
 * reflection from its type name in the CorePlugins assembly, with the current item passed to its
 * constructor. After the dialog closes, the form's public value field is read back as the result,
 * without checking how the dialog was closed.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using LcdStudio.CoreInterfaces;
using CorePlugins.BaseClasses.Widget;
using LcdStudio.Base;

namespace CorePlugins.Gui
{
	public class LcdDataItemEditor : UITypeEditor 
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}   
		
		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null && provider != null) 
			{
				IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				object[] param = {(LcdDataItem)value};
				Type ComboType = Type.GetType("CorePlugins.Gui.LcdDataItemSelector, CorePlugins") ;
				System.Windows.Forms.Form ctrl = (System.Windows.Forms.Form)Activator.CreateInstance(ComboType,param);
				edSvc.ShowDialog(ctrl);

				object newvalue = ctrl.GetType().GetField("value").GetValue(ctrl);
				ctrl.Dispose();

				return newvalue;
			}
			return (int)0;
		}   

	}
}
