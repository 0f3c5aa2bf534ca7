/*
 * Converts objects to Base64 text and back through BinaryFormatter; BitmapBar uses it to store its
 * image as text. A null object encodes to an empty string, and null or empty text decodes to null.
 * Decode admits only types found in the assembly that defines Bitmap, via DrawingTypesBinder.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace CoreWidgets
{
    internal class Base64Encoder
	{
        private sealed class DrawingTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                System.Reflection.Assembly drawing = typeof(System.Drawing.Bitmap).Assembly;
                Type type = null;
                // The assembly name must begin with that assembly's simple name and a comma, as in
                // a full assembly name; any other assembly or an unknown type name makes
                // deserialization throw.
                if (assemblyName != null && assemblyName.StartsWith(drawing.GetName().Name + ",", StringComparison.Ordinal))
                    type = drawing.GetType(typeName);
                if (type == null)
                    throw new SerializationException("Type not allowed: " + typeName);
                return type;
            }
        }

        public Base64Encoder()
        {
        }

        public static string Encode(object o)
        {
            if (o == null)
                return "";

            BinaryFormatter f = new BinaryFormatter();
            MemoryStream m = new MemoryStream();
            f.Serialize(m, o);

            // Prepare to Read from Memory Stream back into a buffer turned byte array
            byte[] buff = new byte[m.Length];
            // and reset the position
            m.Position = 0;
            
            // read into buffer
            int value = m.Read(buff, 0, buff.Length);

            return Convert.ToBase64String(m.GetBuffer());
        }

        public static object Decode(string s)
        {
            if(s == null)
                return null;
            if (s == "")
                return null;

            // Text that isn't valid Base64 throws FormatException here.
            byte[] b = Convert.FromBase64String(s);

            BinaryFormatter f = new BinaryFormatter();
            f.Binder = new DrawingTypesBinder();
            MemoryStream m = new MemoryStream();
            m.Write(b, 0, b.Length);
            m.Position = 0;

            return f.Deserialize(m);
        }
	}
}
