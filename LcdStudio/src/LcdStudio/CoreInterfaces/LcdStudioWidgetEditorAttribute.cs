/*
 * Attribute that records an editor Type, exposed read-only through EditorType after construction.
 */
using System;

namespace LcdStudio.CoreInterfaces
{
	public class LcdStudioWidgetEditorAttribute : System.Attribute
	{
		private Type _EditorType;
		public LcdStudioWidgetEditorAttribute(Type editor)
		{
			_EditorType = editor;
		}
		
		public Type EditorType
		{
		 get{return this._EditorType;}
		}


	}
}
