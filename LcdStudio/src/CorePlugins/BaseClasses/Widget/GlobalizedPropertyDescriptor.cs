/*
 * Wraps another property descriptor and forwards value access, reset, serialization and type
 * information to it unchanged. Only the display name, category and description are replaced, with
 * translated strings. Each caption is looked up through StringManager under a key built from the
 * component type's namespace, the type name, the property name and a suffix. The untranslated text
 * serves as the fallback.
 */
using System;
using System.ComponentModel;
using System.Resources;
using LcdStudio.CoreInterfaces;

namespace CorePlugins.BaseClasses.Widget
{
	public class GlobalizedPropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor basePropertyDescriptor;

		/// <summary>
		/// The base constructor copies the wrapped descriptor's name and attributes; the wrapped
		/// instance is also kept for forwarding.
		/// </summary>
		public GlobalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor) : base(basePropertyDescriptor)
		{
			this.basePropertyDescriptor = basePropertyDescriptor;
		}

		public override bool CanResetValue(object component)
		{
			return basePropertyDescriptor.CanResetValue(component);
		}

		public override Type ComponentType
		{
			get
			{
				return basePropertyDescriptor.ComponentType;
			}
		}

		public override object GetValue(object component)
		{
			return basePropertyDescriptor.GetValue(component);
		}

		public override bool IsReadOnly
		{
			get
			{
				return basePropertyDescriptor.IsReadOnly;
			}
		}

		public override string Name
		{
			get
			{
				return basePropertyDescriptor.Name;
			}
		}

		public override Type PropertyType
		{
			get
			{
				return basePropertyDescriptor.PropertyType;
			}
		}

		public override void ResetValue(object component)
		{
			basePropertyDescriptor.ResetValue(component);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return basePropertyDescriptor.ShouldSerializeValue(component);
		}

		public override void SetValue(object component, object value)
		{
			basePropertyDescriptor.SetValue(component, value);
		}

		public override string DisplayName
		{
			get
			{
				// For Rotation on LcdStudio.Base.AbstractWidget, the key becomes
				// LcdStudio.Base.AbstractWidget.Rotation.DisplayName.
				string resourceKey = basePropertyDescriptor.ComponentType.Namespace + "." +
									 basePropertyDescriptor.ComponentType.Name + "." +
									 this.Name + ".DisplayName";
				string defaultName = basePropertyDescriptor.Name;

				//---------------------------------------------------------------------------
				// Was a DefaultDisplay Name Propery attribute applied to the property - if
				// so get the resource associated with it.
				//---------------------------------------------------------------------------
				foreach (Attribute attrib in basePropertyDescriptor.Attributes)
				{
					// The fallback is the text of an applied DisplayName attribute, such as Widget
					// Rotation for Rotation, and otherwise the property name.
					DisplayNameAttribute dnAttrib = attrib as DisplayNameAttribute;
					if (dnAttrib != null)
						defaultName = dnAttrib.DisplayName;
				}
				string localizedString = StringManager.GetString( resourceKey, defaultName);
				return localizedString;
			}
		}

		public override string Category
		{
			get
			{
				string resourceKey = basePropertyDescriptor.ComponentType.Namespace + "." +
				basePropertyDescriptor.ComponentType.Name + "." +
				this.Name + ".Category";
				// Category and Description fall back to the wrapped descriptor's own values, so an
				// untranslated property shows the text from its attributes.
				string localizedString = StringManager.GetString( resourceKey, basePropertyDescriptor.Category);
				return localizedString;
			}
		}

		public override string Description
		{
			get
			{
				string resourceKey = basePropertyDescriptor.ComponentType.Namespace + "." +
				basePropertyDescriptor.ComponentType.Name + "." +
				this.Name + ".Description";
				string localizedString = StringManager.GetString( resourceKey, basePropertyDescriptor.Description);
				return localizedString;
			}
		}
	}
}
