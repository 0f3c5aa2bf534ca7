/*
 * Runs the whole program through Env.RunProgram and checks it from inside the running window. The
 * checks cover the toolbox contents and the strings file written at exit; adding, drawing,
 * selecting and deleting a widget in the designer; and a design stored at exit and read back on a
 * second run. Each test writes the settings file first with Env.Core, so plugin loading and
 * display size come from Env.Settings.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CoreWidgets;
using LcdStudio.Core.Designer;
using LcdStudio.Core.Services;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// A window part whose second label is made only later, so its field is still null.
		/// </summary>
		class Part
		{
			private Label _Shown = new Label();
			/// <summary>
			/// Localize is given this null field next to a made label; the test expects the made
			/// label's text in the strings file.
			/// </summary>
			private Label _NotMadeYet = null;

			public Part()
			{
				_Shown.Text = "Shown";
			}
		}

		[Fact]
		public void StartsWithCoreWidgetsInTheToolboxAndStoresItsStringsAtExit()
		{
			Env.Core(Env.Settings);
			// Removing the strings file first means the Contains checks see only what this run
			// wrote at exit.
			File.Delete(CoreService.StringsFile);
			StringManager.Localize(new Part());
			ArrayList names = new ArrayList();
			Env.RunProgram(delegate(LcdStudio.Core.Designer.DesignerForm form)
			{
				foreach (TreeNode item in form.Items)
					names.Add(item.Text);
				// Checked inside the delegate because the services are unloaded once the program
				// stops, as the final assertion shows.
				Assert.True(((PluginItem)Env.Get<IPluginService>().Registry["CoreWidgets"]).Loaded);
			});
			Assert.Equal(new string[] { "Image", "Web Image", "Clock", "Gauge", "TTF", "Historic data plotter", "Bar", "Bitmapped Bar", "Pie" }, names.ToArray());
			Assert.Contains("lcdstudio.core.designer.designerform.text", File.ReadAllText(CoreService.StringsFile));
			Assert.Contains("label _showntext", File.ReadAllText(CoreService.StringsFile));
			Assert.Null(ServiceManager.GetService(typeof(IPluginService)));
		}

		/// <summary>
		/// Invokes a private event handler by reflection, in place of a real click or key press.
		/// </summary>
		static void Call(DesignerForm form, string handler, params object[] args)
		{
			typeof(DesignerForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
		}

		[Fact]
		public void AWidgetFromTheToolboxIsDrawnInThePreviewColoursSelectedByAClickAndRemovedWithDelete()
		{
			Env.Core(Env.Settings);
			Env.RunProgram(delegate(DesignerForm form)
			{
				// Index 6 is "Bar" in the toolbox order asserted above; the double click adds the
				// widget and selects it.
				TreeNode item = (TreeNode)form.Items[6];
				item.TreeView.SelectedNode = item;
				Call(form, "ToolboxDoubleClick", null, EventArgs.Empty);
				BarRenderer bar = (BarRenderer)form.Selected;
				Bitmap replaced = bar.Canvas;
				bar.Width = 40;
				// Changing the width gives the widget a new canvas and disposes the old one, so
				// reading the old bitmap's Width throws ArgumentException.
				Assert.Throws<ArgumentException>(delegate { return replaced.Width; });
				bar.Width = 64;
				bar.X = 10;
				form.RenderAll();
				Bitmap screen = form.Compose();
				// The bar starts at X 10, so (5,30) lies outside it and shows GreenYellow; inside,
				// the lower pixel (20,30) is black and the upper one GreenYellow.
				Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(20, 30).ToArgb());
				Assert.Equal(Color.GreenYellow.ToArgb(), screen.GetPixel(20, 5).ToArgb());
				Assert.Equal(Color.GreenYellow.ToArgb(), screen.GetPixel(5, 30).ToArgb());
				bar.Rotation = 180;
				screen = form.Compose();
				Assert.Equal(Color.Black.ToArgb(), screen.GetPixel(20, 5).ToArgb());
				Assert.Equal(Color.GreenYellow.ToArgb(), screen.GetPixel(20, 30).ToArgb());
				bar.CompositingMode = CompositingMode.SourceCopy;
				// SourceCopy copies the bar's pixels in place of blending them, so the transparent
				// pixel leaves alpha 0 on the screen.
				Assert.Equal(0, form.Compose().GetPixel(20, 30).A);

				// Mouse coordinates are three times display pixels: (15,15) is display (5,5), left
				// of the bar, which clears the selection; (60,15) is (20,5), inside the bar from X
				// 10 to 74.
				Call(form, "PreviewMouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 5 * 3, 5 * 3, 0));
				Assert.Null(form.Selected);
				Call(form, "PreviewMouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 20 * 3, 5 * 3, 0));
				Assert.Same(bar, form.Selected);
				Call(form, "OnKeyDown", new KeyEventArgs(Keys.Delete));
				Assert.Empty(form.Widgets);
				Assert.Null(form.Selected);

				TtfRenderer ttf = (TtfRenderer)form.AddWidget(typeof(TtfRenderer));
				Assert.InRange(ttf.Height, 1, 20);
				ttf.Y = 38;
				ttf.AfterDrop();
				// With the display 43 high, AfterDrop moves a widget dropped at Y 38 up until its
				// bottom meets the display edge.
				Assert.Equal(43, ttf.Y + ttf.Height);
			});
		}

		[Fact]
		public void ADesignIsStoredAtExitAndReadBackWithItsBindingFontAndImage()
		{
			Env.Core(Env.Settings);
			Env.RunProgram(delegate(DesignerForm form)
			{
				Env.Data.RegisterVariable("test.value", "Test");
				TtfRenderer ttf = (TtfRenderer)form.AddWidget(typeof(TtfRenderer));
				ttf.DataKey = "test.value";
				ttf.Font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold);
				Bitmap picture = new Bitmap(4, 4);
				picture.SetPixel(1, 1, Color.Red);
				ImageRender image = new ImageRender();
				image.Picture = picture;
				form.Widgets.Add(image);
				ClockRenderer clock = (ClockRenderer)form.AddWidget(typeof(ClockRenderer));
				clock.ShowSeconds = false;
				clock.X = 100;
				form.Widgets.Add(new TestRender());
				form.Widgets.Add(new ScrollingRenderer());
			});
			// Unloading again makes the second run load every service anew from what the first run
			// stored.
			ServiceManager.UnloadAllServices(true);
			Env.RunProgram(delegate(DesignerForm form)
			{
				Assert.Equal(5, form.Widgets.Count);
				TtfRenderer ttf = (TtfRenderer)form.Widgets[0];
				Assert.Equal("test.value", ttf.DataKey);
				Assert.Equal(12, ttf.Font.Size);
				Assert.True(ttf.Font.Bold);
				// The variable is registered only after the design is read back, yet the widget
				// then holds the very item the data service returns.
				Env.Data.RegisterVariable("test.value", "Test");
				Assert.Same(Env.Data.GetItem("test.value"), ttf.LcdDataItem);
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)((ImageRender)form.Widgets[1]).Picture).GetPixel(1, 1).ToArgb());
				ClockRenderer clock = (ClockRenderer)form.Widgets[2];
				Assert.False(clock.ShowSeconds);
				Assert.Equal(100, clock.X);
				Assert.IsType<TestRender>(form.Widgets[3]);
				Assert.IsType<ScrollingRenderer>(form.Widgets[4]);
			});
		}
	}
}
