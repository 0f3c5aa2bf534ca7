/*
 * Mirrors a clock renderer's three display flags in check boxes and writes them back when any box
 * changes. UpdateData nulls _Clock while it sets the boxes, so the CheckedChanged events this
 * raises do nothing; the renderer is attached afterwards. Each change writes all three flags at
 * once.
 */
using System;
using System.Windows.Forms;
using CoreInterfaces;

namespace CoreWidgets
{
    /// <summary>
    /// Editor panel of a ClockRenderer: ShowSeconds, ShowCircle and ShowSquare, written straight
    /// back.
    /// </summary>
    public class ClockPanel : UserControl, IFriendlyEditor
    {
        private ClockRenderer _Clock;
        private CheckBox _ShowSeconds = new CheckBox();
        private CheckBox _ShowCircle = new CheckBox();
        private CheckBox _ShowSquare = new CheckBox();

        public ClockPanel()
        {
            _ShowSeconds.Text = "Show seconds";
            _ShowCircle.Text = "Show circle";
            _ShowSquare.Text = "Show square";
            // Top docking stacks the box added last at the top, so this order shows Show seconds
            // first.
            foreach (CheckBox c in new CheckBox[] { _ShowSquare, _ShowCircle, _ShowSeconds })
            {
                c.Dock = DockStyle.Top;
                c.CheckedChanged += new EventHandler(Changed);
                Controls.Add(c);
            }
        }

        public void UpdateData(object o)
        {
            _Clock = null;
            ClockRenderer clock = (ClockRenderer)o;
            _ShowSeconds.Checked = clock.ShowSeconds;
            _ShowCircle.Checked = clock.ShowCircle;
            _ShowSquare.Checked = clock.ShowSquare;
            // Set last, so the events raised by the three assignments above write nothing back.
            _Clock = clock;
        }

        private void Changed(object sender, EventArgs e)
        {
            if (_Clock == null)
                return;
            _Clock.ShowSeconds = _ShowSeconds.Checked;
            _Clock.ShowCircle = _ShowCircle.Checked;
            _Clock.ShowSquare = _ShowSquare.Checked;
        }
    }
}
