/*
 * Attribute holding a display name that is fixed at construction and can only be read afterwards.
 */
using System;

namespace CorePlugins.BaseClasses.Widget
{
    public class DisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Set only by the constructor, so a null argument is kept as null.
        /// </summary>
        private string _displayName = "";
        public DisplayNameAttribute(string displayName)
        {
            _displayName = displayName;
        }
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
    }
}
