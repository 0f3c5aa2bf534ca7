/*
 * Numeric widget that draws its value as a bar using a BitmapBar loaded from a .bar template file.
 * The template is chosen either in the file dialog that opens when the widget is dropped or
 * through BarTemplate in the property grid. Each successful load replaces the whole bar object.
 * XmlImage and Settings pass straight through to the current bar, and Render copies Min, Max and
 * the computed value into it before each draw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;

namespace CoreWidgets
{
    public class ImageBar : AbstractNumericWidget
    {
        /// <summary>
        /// Starts as an empty BitmapBar, so a bar object exists before any template is chosen.
        /// </summary>
        BitmapBar bar = new BitmapBar();
        string _BarTemplate;

       

        [Browsable(false)]
        public string XmlImage
        {
            get
            {
                return bar.XmlImage;
            }
            set
            {
                bar.XmlImage = value;
              
            }
        }

        [Browsable(false)]
        public string[] Settings
        {
            get
            {
                return bar.Settings;
            }
            set
            {
                bar.Settings =value;
              
            }
        }







        [Editor(typeof(FilteredFileNameEditor), typeof(UITypeEditor))]
        public string BarTemplate
        {
            get
            {
                return _BarTemplate;
            }
            set
            {
                // The path is stored even if the file is missing; the existing bar is then kept
                // rather than replaced. A file that fails to load leaves both as they were.
                if (File.Exists(value))
                {
                    bar = new BitmapBar(value);
                }
                _BarTemplate = value;
                
                

            }
        }

        public ImageBar():base()
        {
        }

        /// <summary>
        /// DoEvents lets pending window messages run before the modal dialog opens. Returns true
        /// only when a template loads. On a cancelled dialog or a load error, the previous bar and
        /// path stay.
        /// </summary>
        public override bool AfterDrop()
        {
            Application.DoEvents();
            base.AfterDrop();
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Bar Files (bar)|*.bar";
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    bar = new BitmapBar(ofd.FileName);
                    // The path is recorded only after the BitmapBar constructor has succeeded.
                    this._BarTemplate = ofd.FileName;
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error loading bar " + ex.ToString());
                }
            }
            
            return false;
        }


        public override void Render()
        {
            // CalcValues runs first so _realvalue reflects the current data before it is handed to
            // the bar.
            CalcValues();
            Graphics g = Graphics.FromImage(_Canvas);
            bar.Min = Min;
            bar.Max = Max;
            bar.Value = _realvalue;
            bar.Draw(g, _Canvas.Width);
            g.Dispose();
        }

           


        #region Nested type: FilteredFileNameEditor

        internal class FilteredFileNameEditor : UITypeEditor
        {
            OpenFileDialog ofd = new OpenFileDialog();
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // The current path preselects the file, and a null value becomes an empty name.
                ofd.FileName = value != null ? value.ToString() : "";
                ofd.Filter = "Bar Files (bar)|*.bar";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    return ofd.FileName;

                }

                // On cancel the base editor returns the value unchanged, so the property stays as
                // it was.
                return base.EditValue(context, provider, value);
            }
        }

        #endregion




    }

}
