/*
 * Extends the standard image editor so that picking a file for ImageRender.Picture also stores
 * that file's path in ImageRender.FileName, which starts watching the file.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;

namespace CoreWidgets
{
    public class MyImageEditor : ImageEditor
    {
       
     

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {


                object x = base.EditValue(context, provider, value);

                // A result that differs from the incoming value means a new image was chosen. The
                // base editor keeps its file dialog in a private field, which is read here by
                // reflection under either of two names.
                if (x != value)
                {
                    // reflect to modify behaviour
                    Type type = typeof(ImageEditor);
                    FieldInfo field = type.GetField("fileDialog", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly) ?? type.GetField("openDialog", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    OpenFileDialog ob = (OpenFileDialog)field.GetValue(this); // "this" - if being called from the class
                    string FileName = ob.FileNames[0];

                    ImageRender ic = (ImageRender)context.Instance;

                    ic.FileName = FileName;

                   Console.WriteLine(FileName);
                   

                }

                return x;
            }
        


    }
}
