/*
 * Tests for widget rendering and for the designer. They cover ImageRender playing animated GIFs,
 * choosing frames by value and by speed, and applying each dither style. They also cover BitImage
 * copying lit pixels, ImageBar tiling from a template file, and WaveFrontRenderer reading .obj
 * files. Further tests check that the CoreWidgets plugin fills the designer toolbox, loaded in a
 * separate AppDomain with its own configuration, and that the editor panel writes changes back to
 * the selected widget. Pixels are judged lit or not through Env.Lit, Env.LitCount and Env.Pattern.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using CoreInterfaces;
using CoreWidgets;
using LcdStudio.Base;
using LcdStudio.Core.Designer;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	public class WidgetTests
	{
		/// <summary>
		/// Builds an ImageRender in design run mode at the given size, showing the given picture.
		/// </summary>
		static ImageRender Image(Image picture, int width, int height)
		{
			ImageRender image = new ImageRender();
			image.SetRunMode(RunMode.Design);
			image.Width = width;
			image.Height = height;
			image.Picture = picture;
			return image;
		}

		[Fact]
		public void AnAnimatedGifPlaysItsFramesWithTheirDelaysAndLoopCountAndAValuePicksTheFrame()
		{
			IDataService data = Env.Widgets();
			Image gif = System.Drawing.Image.FromFile(Env.DataFile("frames.gif"));
			// frames.gif has three frames with delays 50, 100 and 150 as read by IntGetFrameTime,
			// and loop count 0.
			Assert.Equal(3, ImgTools.GetFrameCount(gif));
			Assert.Equal(new int[] { 50, 100, 150 }, new int[] { ImgTools.IntGetFrameTime(gif, 0), ImgTools.IntGetFrameTime(gif, 1), ImgTools.IntGetFrameTime(gif, 2) });
			Assert.Equal(0, ImgTools.GetLoopCount(gif));
			ImageRender image = Image(gif, 8, 8);
			image.Render();
			Assert.True(Env.Lit(image.Canvas, 0, 0));
			image.Render();
			Assert.False(Env.Lit(image.Canvas, 0, 0));
			// Each sleep is longer than the delay of the frame then shown (100, then 150), so the
			// following renders are expected to have stepped on to the next frame.
			Thread.Sleep(120);
			image.Render();
			image.Render();
			Assert.True(Env.Lit(image.Canvas, 0, 0) && !Env.Lit(image.Canvas, 7, 0));
			Thread.Sleep(170);
			image.Render();
			image.Render();
			Assert.True(Env.Lit(image.Canvas, 7, 0));

			data.RegisterVariable("frame", "Test", 0, 3);
			// Once DataKey is set, the value chooses the frame: 1.5 in the range 0 to 3 must show
			// a frame whose pixel (0,0) is unlit.
			data.SetValue("frame", 1.5);
			image.DataKey = "frame";
			image.Render();
			Assert.False(Env.Lit(image.Canvas, 0, 0));
			image.Dispose();

			// Each render moves three frames on, so the frame shown alternates between the two.
			ImageRender slow = Image(System.Drawing.Image.FromFile(Env.DataFile("slow.gif")), 8, 8);
			data.RegisterVariable("speed", "Test", 0, 1);
			data.SetValue("speed", 0.7);
			slow.Affection = DataAffection.Speed;
			slow.DataKey = "speed";
			ArrayList shown = new ArrayList();
			for (int i = 0; i < 4; i++)
			{
				slow.Render();
				shown.Add(Env.Lit(slow.Canvas, 7, 0));
			}
			Assert.Equal(new object[] { true, true, false, true }, shown.ToArray());
			slow.Dispose();
		}

		[Fact]
		public void EachDitherStyleGivesTwoColoursInItsOwnPatternAndInvertFlipsIt()
		{
			Env.Widgets();
			// Pixel (x, y) gets grey level x*16+y, so the 256 pixels hold each level from 0 (at
			// 0,0) to 255 (at 15,15) exactly once.
			Bitmap gradient = new Bitmap(16, 16);
			for (int y = 0; y < 16; y++)
				for (int x = 0; x < 16; x++)
					gradient.SetPixel(x, y, Color.FromArgb(x * 16 + y, x * 16 + y, x * 16 + y));
			ImageRender image = Image(gradient, 16, 16);
			System.Collections.Generic.List<string> patterns = new System.Collections.Generic.List<string>();
			// For every DitherStyle, the render may only hold transparent or lit pixels. Its
			// inverted render must be the plain pattern with 0 and 1 swapped, and no two styles
			// may give the same pattern.
			foreach (DitherStyle style in Enum.GetValues(typeof(DitherStyle)))
			{
				image.Dithering = style;
				image.Invert = false;
				image.Render();
				string plain = TwoColourPattern(image.Canvas);
				image.Invert = true;
				image.Render();
				Assert.Equal(plain.Replace('1', 'x').Replace('0', '1').Replace('x', '0'), TwoColourPattern(image.Canvas));
				Assert.DoesNotContain(plain, patterns);
				patterns.Add(plain);
			}
			image.Dispose();
		}

		/// <summary>
		/// Asserts that every pixel is fully transparent or lit, then returns the canvas pattern
		/// from Env.Pattern.
		/// </summary>
		static string TwoColourPattern(Bitmap canvas)
		{
			for (int y = 0; y < canvas.Height; y++)
				for (int x = 0; x < canvas.Width; x++)
					Assert.True(canvas.GetPixel(x, y).A == 0 || Env.Lit(canvas, x, y));
			return Env.Pattern(canvas);
		}

		[Fact]
		public void ABitImageDrawsBackTheLitPixelsOfItsBitmap()
		{
			Env.Widgets();
			// A pixel is lit where (x*3+y) % 4 is 0, for example (0,0), (4,0) and (1,1).
			Bitmap source = new Bitmap(10, 3);
			for (int y = 0; y < 3; y++)
				for (int x = 0; x < 10; x++)
					source.SetPixel(x, y, (x * 3 + y) % 4 == 0 ? CoreSettings.ColorOn : CoreSettings.ColorOff);
			// Also onto a narrower bitmap, which shows the left part of each row.
			foreach (Bitmap drawn in new Bitmap[] { new Bitmap(10, 3), new Bitmap(5, 3) })
			{
				// Each column of the target must match the source's lit state at the same
				// position.
				new BitImage(source).Draw(drawn);
				for (int y = 0; y < 3; y++)
					for (int x = 0; x < drawn.Width; x++)
						Assert.Equal(Env.Lit(source, x, y), Env.Lit(drawn, x, y));
			}
		}

		[Fact]
		public void ABitmappedBarFillsAsManyTilesOfItsTemplateAsItsValueGives()
		{
			IDataService data = Env.Widgets();
			string dir = Path.Combine(Path.GetTempPath(), "bartemplate");
			Directory.CreateDirectory(dir);
			// Left cap 0-2 and right cap 27-29 black, clear tile 3-5 white under a black top row,
			// filled tile 6-8 black.
			Bitmap template = new Bitmap(30, 8);
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 30; x++)
					template.SetPixel(x, y, x < 3 || (x >= 6 && x < 9) || x >= 27 || (y == 0 && x < 6) ? Color.Black : Color.White);
			template.Save(Path.Combine(dir, "bar.png"), ImageFormat.Png);
			// The six numbers match the bounds described above: left cap ends at 3, right cap
			// starts at 27, clear tile 3 to 6, filled tile 6 to 9.
			File.WriteAllLines(Path.Combine(dir, "test.bar"), new string[] { "bar.png", "3", "27", "3", "6", "6", "9" });
			data.RegisterVariable("level", "Test", 0, 100);
			data.SetValue("level", 50.0);
			ImageBar bar = new ImageBar();
			bar.BarTemplate = Path.Combine(dir, "test.bar");
			bar.DataKey = "level";
			bar.Render();
			// 58 columns between the caps hold 19 tiles, 9 of them filled; the right cap follows at 60.
			Assert.Equal(3 + 9 * 3 + 3, Env.LitCount(bar.Canvas, new Rectangle(0, 1, 64, 1)));
			// The nine filled tiles of three columns follow the cap and end at column 29, so
			// column 30 is the first clear tile.
			Assert.True(Env.Lit(bar.Canvas, 29, 1) && !Env.Lit(bar.Canvas, 30, 1) && Env.Lit(bar.Canvas, 60, 1));
			Assert.Equal(63, Env.LitCount(bar.Canvas, new Rectangle(0, 0, 64, 1)));
		}

		[Fact]
		public void AWaveFrontObjectIsDrawnFromItsFile()
		{
			Env.Widgets();
			WaveFrontRenderer model = new WaveFrontRenderer();
			// With no file, the canvas is lit at (0,0) and (32,16), unlike the square below, which
			// must leave (0,0) dark.
			model.FileName = Path.Combine(Path.GetTempPath(), "missing.obj");
			model.Render();
			Assert.True(Env.Lit(model.Canvas, 0, 0) && Env.Lit(model.Canvas, 32, 16));
			// Both files describe the same square, four vertices and one four-sided face, and each
			// must light more than 20 pixels in the 32 by 32 block starting at x 16.
			string[][] models = { new string[] { "v -1 -1 0", "v 1 -1 0", "v 1 1 0", "v -1 1 0", "f 1 2 3 4" },
				new string[] { "v  -1 -1 0 ", "v\t1 -1 0", "v 1  1 0", "v -1 1\t0", "f 1 2  3 4 " } };
			for (int i = 0; i < models.Length; i++)
			{
				// The second square has runs of spaces and tabs between its numbers and at line ends.
				string file = Path.Combine(Path.GetTempPath(), "square" + i + ".obj");
				File.WriteAllLines(file, models[i]);
				model.FileName = file;
				model.Render();
				Assert.False(Env.Lit(model.Canvas, 0, 0));
				Assert.True(Env.LitCount(model.Canvas, new Rectangle(16, 0, 32, 32)) > 20);
			}
		}

		/// <summary>
		/// Loads the plug-in into a designer toolbox in an application domain whose configuration
		/// file sets EnableWaveFront to "42", since the running one keeps the value it read first.
		/// </summary>
		public class WaveFrontEnabled : MarshalByRefObject
		{
			/// <summary>
			/// Registers a DesignerForm as a service before loading the plugin, so the plugin fills
			/// its toolbox. Each item is listed as "Text:True" when its ImageIndex is above 0 and
			/// within the image list, and the icon count is added last. Plain strings are returned
			/// because the call crosses the domain boundary.
			/// </summary>
			public string[] Load()
			{
				Env.Widgets();
				DesignerForm toolbox = new DesignerForm();
				ServiceManager.AddService(toolbox);
				Env.Get<IPluginService>().Load(typeof(CoreWidgets.CoreWidgets), "CoreWidgets");
				ArrayList items = new ArrayList();
				foreach (TreeNode item in toolbox.Items)
					items.Add(item.Text + ":" + (item.ImageIndex > 0 && item.ImageIndex < toolbox.ImageList.Images.Count));
				items.Add("icons:" + toolbox.ImageList.Images.Count);
				ServiceManager.UnloadAllServices(false);
				toolbox.Dispose();
				return (string[])items.ToArray(typeof(string));
			}
		}

		/// <summary>
		/// Writes a configuration file holding the given appSettings and creates a domain with the
		/// same base directory and that file. Load runs there, and the domain is unloaded in
		/// finally even if Load throws.
		/// </summary>
		static string[] Toolbox(string appSettings)
		{
			string config = Path.Combine(Path.GetTempPath(), "wavefront.config");
			File.WriteAllText(config, "<configuration><appSettings>" + appSettings + "</appSettings></configuration>");
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = config;
			AppDomain domain = AppDomain.CreateDomain("WaveFront", null, setup);
			try
			{
				WaveFrontEnabled loader = (WaveFrontEnabled)domain.CreateInstanceAndUnwrap(typeof(WaveFrontEnabled).Assembly.FullName, typeof(WaveFrontEnabled).FullName);
				return loader.Load();
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		[Fact]
		public void ThePluginFillsTheToolboxWithItsWidgetsAndIconsAndTheWaveFrontItemWhenEnabled()
		{
			// With the key set, ten items appear; without it, the same list without the WaveFront
			// item, still with 11 icons.
			string[] enabled = Toolbox("<add key=\"EnableWaveFront\" value=\"42\"/>");
			Assert.Equal(new string[] { "Image:True", "Web Image:True", "Clock:True", "Gauge:True", "TTF:True", "Historic data plotter:True",
				"Bar:True", "Bitmapped Bar:True", "Pie:True", "3d WaveFront Object:True", "icons:11" }, enabled);
			ArrayList without = new ArrayList(enabled);
			without.Remove("3d WaveFront Object:True");
			Assert.Equal((string[])without.ToArray(typeof(string)), Toolbox(""));
		}

		/// <summary>
		/// Returns the index-th control of type T among parent's children, counting from 0. A child
		/// that implements IFriendlyEditor is searched instead, and whatever it yields is returned
		/// without looking at later siblings. Returns null when nothing matches.
		/// </summary>
		static T Find<T>(Control parent, int index) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				if (c is IFriendlyEditor)
					return Find<T>(c, index);
				if (c is T && index-- == 0)
					return (T)c;
			}
			return null;
		}

		[Fact]
		public void TheEditorPanelOfTheSelectedWidgetWritesItsChangesToIt()
		{
			Env.Widgets();
			DesignerForm designer = new DesignerForm();
			// The editor panel is the designer's third control. Each AddWidget is expected to make
			// the new widget the one whose editors it shows, and the control indexes count within
			// those editors.
			Control editors = designer.Controls[2];
			BarRenderer bar = (BarRenderer)designer.AddWidget(typeof(BarRenderer));
			Find<ComboBox>(editors, 0).SelectedItem = BarStyle.LeftToRight;
			Find<CheckBox>(editors, 1).Checked = true;
			Assert.Equal(BarStyle.LeftToRight, bar.Style);
			Assert.True(bar.Invert);
			ClockRenderer clock = (ClockRenderer)designer.AddWidget(typeof(ClockRenderer));
			Find<CheckBox>(editors, 2).Checked = false;
			Assert.False(clock.ShowSeconds);
			TtfRenderer ttf = (TtfRenderer)designer.AddWidget(typeof(TtfRenderer));
			Find<TextBox>(editors, 0).Text = "Hello";
			Find<ComboBox>(editors, 0).SelectedItem = ScrollDirection.Vertical;
			Assert.Equal("Hello", ttf.Text);
			Assert.Equal(ScrollDirection.Vertical, ttf.ScrollDirection);
			designer.Dispose();
		}
	}
}
