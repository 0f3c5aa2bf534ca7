/*
 * Each test starts from Env.Widgets, which loads the core services and CoreSettings without
 * opening the window. The tests then check three things: a widget property's grid name and
 * category come from the string table, the data item editor fills a widget's row from the data
 * service, and an image is drawn again in new colours once the Preview setting changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CorePlugins.Gui;
using CoreWidgets;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	public class CorePluginsTests
	{
		[Fact]
		public void TheGridShowsTranslatedPropertyNames()
		{
			Env.Widgets();
			// The assertions show the descriptor is a GlobalizedPropertyDescriptor that reads its
			// name from StringManager each time, so the same descriptor shows the German name once
			// the new table is loaded.
			PropertyDescriptor rotation = TypeDescriptor.GetProperties(new TestRender())["Rotation"];
			Assert.IsType<CorePlugins.BaseClasses.Widget.GlobalizedPropertyDescriptor>(rotation);
			Assert.Equal("Widget Rotation", rotation.DisplayName);
			Assert.Equal("Drawing", rotation.Category);
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<StringTable><StringItem Key=\"LcdStudio.Base.AbstractWidget.Rotation.DisplayName\" Value=\"Drehung\"/></StringTable>");
			StringManager.Load(file);
			Assert.Equal("Drehung", rotation.DisplayName);
			// Loads the English name again, so the table ends in the same state for later tests;
			// Env does not reset StringManager.
			File.WriteAllText(file, "<StringTable><StringItem Key=\"LcdStudio.Base.AbstractWidget.Rotation.DisplayName\" Value=\"Widget Rotation\"/></StringTable>");
			StringManager.Load(file);
		}

		[Fact]
		public void TheDataItemRowChoosesAnItemFromTheDataService()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("a.first", "Test");
			data.RegisterVariable("b.second", "Test");
			BarRenderer bar = new BarRenderer();
			PropertyDescriptor row = TypeDescriptor.GetProperties(bar)["LcdDataItem"];
			// The provider's Pick starts at -1, which closes the drop-down without a choice, so
			// the editor hands back the item it was given.
			System.Windows.Forms.PropertyGridInternal.PropertyDescriptorGridEntry provider = new System.Windows.Forms.PropertyGridInternal.PropertyDescriptorGridEntry();
			provider.Widget = bar;

			object unchanged = ((System.Drawing.Design.UITypeEditor)row.GetEditor(typeof(System.Drawing.Design.UITypeEditor))).EditValue(provider, provider, data.GetItem("a.first"));
			Assert.Equal("a.first", ((LcdDataItem)unchanged).Key);

			// Entry 1 of the list is the second registered item, as the assertions show; setting
			// it through the descriptor binds both DataKey and LcdDataItem.
			provider.Pick = 1;
			row.SetValue(bar, ((System.Drawing.Design.UITypeEditor)row.GetEditor(typeof(System.Drawing.Design.UITypeEditor))).EditValue(provider, provider, null));
			Assert.Equal("b.second", bar.DataKey);
			Assert.Same(data.GetItem("b.second"), bar.LcdDataItem);
		}

		[Fact]
		public void AnImageIsRedrawnInTheNewColoursWhenThePreviewColourChanges()
		{
			Env.Widgets();
			ImageRender image = new ImageRender();
			image.SetRunMode(RunMode.Design);
			image.Width = 8;
			image.Height = 8;
			image.Picture = new Bitmap(Env.DataFile("frames.gif"));
			image.Render();
			// With Preview color "1" the pixel at (7,0) renders black, which is not ColorOn, as
			// the next check confirms.
			Assert.Equal(Color.Black.ToArgb(), image.Canvas.GetPixel(7, 0).ToArgb());
			image.Render();
			Assert.False(Env.Lit(image.Canvas, 7, 0));
			Env.Get<IConfigurationService>().Settings.DocumentElement.SelectSingleNode("Preview").Attributes["color"].Value = "0";
			// A new CoreSettings rereads the Preview element, so after color is set to "0" the
			// same pixel renders white.
			new CoreSettings();
			image.Render();
			Assert.Equal(Color.White.ToArgb(), image.Canvas.GetPixel(7, 0).ToArgb());
			image.Dispose();
		}
	}
}
