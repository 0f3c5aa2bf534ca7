/*
 * Shows a bar renderer's settings in three controls and writes them back whenever any control
 * changes. UpdateData clears _Bar before it fills the controls, so the change events raised while
 * loading find no target and return. Only after _Bar is set do user edits reach the renderer. Each
 * change copies all three settings, not just the one that changed.
 */
using System;
using System.Windows.Forms;
using CoreInterfaces;

namespace CoreWidgets
{
    /// <summary>
    /// Editor panel of a BarRenderer: its Style, Invert and Border, written straight back.
    /// </summary>
    public class BarPanel : UserControl, IFriendlyEditor
    {
        private BarRenderer _Bar;
        private ComboBox _Style = new ComboBox();
        private CheckBox _Invert = new CheckBox();
        private CheckBox _Border = new CheckBox();

        public BarPanel()
        {
            _Style.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list holds the BarStyle values themselves, so SelectedItem can be set from
            // bar.Style and cast straight back.
            _Style.Items.AddRange(new object[] { BarStyle.BottomToTop, BarStyle.TopToBottom, BarStyle.LeftToRight, BarStyle.RightToLeft, BarStyle.CenterUpDown, BarStyle.CenterLeftRight });
            _Invert.Text = "Invert";
            _Border.Text = "Border";
            // Top docking places the control added last at the top, so _Style appears above Invert
            // and Border.
            foreach (Control c in new Control[] { _Border, _Invert, _Style })
            {
                c.Dock = DockStyle.Top;
                Controls.Add(c);
            }
            _Style.SelectedIndexChanged += new EventHandler(Changed);
            _Invert.CheckedChanged += new EventHandler(Changed);
            _Border.CheckedChanged += new EventHandler(Changed);
        }

        public void UpdateData(object o)
        {
            _Bar = null;
            BarRenderer bar = (BarRenderer)o;
            _Style.SelectedItem = bar.Style;
            _Invert.Checked = bar.Invert;
            _Border.Checked = bar.Border;
            // The renderer is attached only after the controls show its values, so loading writes
            // nothing back.
            _Bar = bar;
        }

        private void Changed(object sender, EventArgs e)
        {
            if (_Bar == null)
                return;
            _Bar.Style = (BarStyle)_Style.SelectedItem;
            _Bar.Invert = _Invert.Checked;
            _Bar.Border = _Border.Checked;
        }
    }
}
