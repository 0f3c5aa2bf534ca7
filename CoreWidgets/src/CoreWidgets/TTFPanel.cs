/*
 * Edits a TrueType text renderer's Text and ScrollDirection and writes both back on any change.
 * UpdateData nulls _Ttf while it fills the controls, so the TextChanged and SelectedIndexChanged
 * events this raises write nothing; the renderer is attached last. Each keystroke in the text box
 * writes the whole text and the direction.
 */
using System;
using System.Windows.Forms;
using CoreInterfaces;

namespace CoreWidgets
{
    /// <summary>
    /// Editor panel of a TtfRenderer: its Text and ScrollDirection, written straight back.
    /// </summary>
    public class TTFPanel : UserControl, IFriendlyEditor
    {
        private TtfRenderer _Ttf;
        private TextBox _Text = new TextBox();
        private ComboBox _ScrollDirection = new ComboBox();

        public TTFPanel()
        {
            _Text.Multiline = true;
            _Text.Height = 80;
            _ScrollDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list holds the ScrollDirection values themselves, so SelectedItem round-trips
            // with the renderer's property.
            _ScrollDirection.Items.AddRange(new object[] { ScrollDirection.Horizontal, ScrollDirection.None, ScrollDirection.Vertical, ScrollDirection.Auto });
            _ScrollDirection.Dock = DockStyle.Top;
            _Text.Dock = DockStyle.Top;
            Controls.Add(_ScrollDirection);
            // Added last, so top docking puts the text box above the direction list.
            Controls.Add(_Text);
            _Text.TextChanged += new EventHandler(Changed);
            _ScrollDirection.SelectedIndexChanged += new EventHandler(Changed);
        }

        public void UpdateData(object o)
        {
            _Ttf = null;
            TtfRenderer ttf = (TtfRenderer)o;
            _Text.Text = ttf.Text;
            _ScrollDirection.SelectedItem = ttf.ScrollDirection;
            // Attached only after both controls show the renderer's values.
            _Ttf = ttf;
        }

        private void Changed(object sender, EventArgs e)
        {
            if (_Ttf == null)
                return;
            _Ttf.Text = _Text.Text;
            _Ttf.ScrollDirection = (ScrollDirection)_ScrollDirection.SelectedItem;
        }
    }
}
