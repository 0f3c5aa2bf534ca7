/*
 * Property-grid editor that lets a user pick a numeric divisor for byte or bit conversions from a
 * drop-down list instead of typing it. EditValue shows six labelled choices and preselects the one
 * matching the current value. It returns the chosen divisor as a double, or the original value if
 * nothing valid was picked.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using LcdStudio;

namespace CoreWidgets
{
    /// <summary>
    /// Used to display a divider drop-down list.
    /// </summary>
    public class DividerEditor : UITypeEditor
    {
        /// <summary>
        /// Gets the editing style of <see cref="DividerEditor"/>.
        /// </summary>
        /// <returns>A list-style editor (<see cref="UITypeEditorEditStyle.DropDown"/>).</returns>
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Creates a listbox to use as an editor UI.
        /// </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (provider != null)
            {
                // Get the editing UI from Windows Forms:
                IWindowsFormsEditorService EditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

                // The list only opens when the provider is the property grid's own entry type;
                // anywhere else the value comes back unchanged.
                if (null != EditorService && provider.GetType().FullName == "System.Windows.Forms.PropertyGridInternal.PropertyDescriptorGridEntry")
                {
                    UIListBox _box = new UIListBox(EditorService);
                    _box.Items.Add("Bytes to KiloBytes");
                    _box.Items.Add("Bytes to MegaBytes");
                    _box.Items.Add("Bytes to GigaBytes");
                    _box.Items.Add("Bits to Bytes");
                    _box.Items.Add("Bits to KiloBits");
                    _box.Items.Add("Bits to MegaBits");

                    // This cast needs a boxed double. A value matching none of the six divisors
                    // leaves nothing selected.
                    double _value = (double)value;
                    if (_value == 1024)
                        _box.SelectedIndex = 0;
                    if (_value == 1024*1024)
                        _box.SelectedIndex = 1;
                    if (_value == 1024*1024*1024)
                        _box.SelectedIndex = 2;

                    if (_value == 8)
                        _box.SelectedIndex = 3;
                    if (_value == 8*1024)
                        _box.SelectedIndex = 4;
                    if (_value == 8*1024*1024)
                        _box.SelectedIndex = 5;
                    
                    _box.BorderStyle = System.Windows.Forms.BorderStyle.None;
                    // This call returns once the drop-down closes.
                    EditorService.DropDownControl(_box);
                    // The result changes only when exactly one item is selected and the list's
                    // valid flag is set; otherwise the original value is returned.
                    if (_box.SelectedIndices.Count == 1 && _box.valid)
                    {
                        // Each index maps back to the divisor checked above; for example, index 5
                        // gives 8 × 1024 × 1024 = 8,388,608.
                        switch (_box.SelectedIndex)
                        {
                            case 0:
                                value = 1024;
                                break;
                            case 1:
                                value = 1024 * 1024;
                                break;
                            case 2:
                                value = 1024 * 1024 * 1024;
                                break;

                            case 3:
                                value = 8;
                                break;
                            case 4:
                                value = 8 * 1024;
                                break;
                            case 5:
                                value = 8 * 1024 * 1024;
                                break;
                        }
                        // The property is a double, so the divisor goes back as one.
                        value = Convert.ToDouble(value);
                    }
                    EditorService.CloseDropDown();
                }
            }
            return value;
        }
    }
}
