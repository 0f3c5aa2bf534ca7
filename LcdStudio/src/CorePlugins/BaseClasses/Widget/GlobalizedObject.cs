/*
 * Base of the widgets: the property grid reads a widget through this type descriptor, which wraps
 * every property in a GlobalizedPropertyDescriptor so that the names, categories and descriptions
 * come from the string table. Everything else is what TypeDescriptor answers for the object.
 */
using System;
using System.ComponentModel;

namespace CorePlugins.BaseClasses.Widget
{
	public class GlobalizedObject : ICustomTypeDescriptor
	{
		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public PropertyDescriptorCollection GetProperties()
		{
			return Globalize(TypeDescriptor.GetProperties(this, true));
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return Globalize(TypeDescriptor.GetProperties(this, attributes, true));
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		private static PropertyDescriptorCollection Globalize(PropertyDescriptorCollection baseProps)
		{
			PropertyDescriptorCollection globalizedProps = new PropertyDescriptorCollection(null);
			foreach (PropertyDescriptor oProp in baseProps)
				globalizedProps.Add(new GlobalizedPropertyDescriptor(oProp));
			return globalizedProps;
		}
	}
}
