/*
 * Renders each widget on its own, after Env.Widgets, into its canvas. Checks count pixels in
 * ColorOn (Lit, LitCount) or any drawn pixels (Inked, Pattern) in regions of the default 64 by 32
 * canvas. The values come from data items registered with a min and max, so sizes can be worked
 * out as a fraction of the range. Tests that change the culture or start a server undo that in
 * finally blocks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CoreWidgets;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each widget rendered into its canvas from its settings and the data item bound by DataKey.
	/// </summary>
	public class RenderTests
	{
		/// <summary>
		/// The two halves leave columns 31 and 32 out, so a needle through the middle counts on
		/// neither side.
		/// </summary>
		static Rectangle Left = new Rectangle(0, 0, 31, 32);
		static Rectangle Right = new Rectangle(33, 0, 31, 32);

		[Fact]
		public void ABarFillsInProportionToItsValueInItsStyleAndInvertSwapsTheColours()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("level", "Test", 0, 100);
			data.SetValue("level", 25.0);
			BarRenderer bar = new BarRenderer();
			bar.DataKey = "level";
			bar.Render();
			// 25 in 0 to 100 is a quarter of 32 rows: 8 rows of 64 pixels, 512 lit, filled from
			// the bottom, so row 31 is lit and row 23 is not.
			Assert.Equal(64 * 8, Env.LitCount(bar.Canvas, new Rectangle(0, 0, 64, 32)));
			Assert.True(Env.Lit(bar.Canvas, 0, 31) && !Env.Lit(bar.Canvas, 0, 23));
			bar.Style = BarStyle.LeftToRight;
			bar.Render();
			// Left to right, a quarter of 64 columns is 16, so columns 0 to 15 are lit and column
			// 16 is not.
			Assert.True(Env.Lit(bar.Canvas, 15, 0) && !Env.Lit(bar.Canvas, 16, 0));
			bar.Invert = true;
			bar.Render();
			Assert.True(!Env.Lit(bar.Canvas, 15, 0) && Env.Lit(bar.Canvas, 16, 0));
		}

		[Fact]
		public void AGaugeNeedlePointsLeftForALowValueAndRightForAHighOne()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("speed", "Test", 0, 100);
			GaugeRenderer gauge = new GaugeRenderer();
			gauge.DataKey = "speed";
			gauge.FallOff = 0;
			gauge.DrawTicks = false;
			foreach (RenderType type in new RenderType[] { RenderType.Type1, RenderType.Type2 })
			{
				gauge.RenderType = type;
				data.SetValue("speed", 10.0);
				gauge.Render();
				// For both render types, 10 in 0 to 100 leaves more lit pixels on the left half
				// and 90 more on the right.
				Assert.True(Env.LitCount(gauge.Canvas, Left) > Env.LitCount(gauge.Canvas, Right));
				data.SetValue("speed", 90.0);
				gauge.Render();
				Assert.True(Env.LitCount(gauge.Canvas, Left) < Env.LitCount(gauge.Canvas, Right));
			}
		}

		[Fact]
		public void AClockBoundToATimeTurnsItsHandsToIt()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("time", "Test");
			data.SetValue("time", new DateTime(2020, 1, 1, 3, 0, 0));
			ClockRenderer clock = new ClockRenderer();
			clock.Width = 41;
			clock.Height = 41;
			clock.DataKey = "time";
			clock.Render();
			// Columns 22 to 40 are the right part of the 41-wide face; the 3 o'clock hand lies
			// there, the 9 o'clock hand does not.
			int threeOClock = Env.LitCount(clock.Canvas, new Rectangle(22, 0, 19, 41));
			data.SetValue("time", new DateTime(2020, 1, 1, 9, 0, 0));
			clock.Render();
			Assert.True(threeOClock > Env.LitCount(clock.Canvas, new Rectangle(22, 0, 19, 41)));
		}

		[Fact]
		public void TextShowsABoundNumberWithItsFormatAndDivisorAndScrollsHorizontally()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("bytes", "Test");
			data.SetValue("bytes", 3072.0);
			TtfRenderer bound = new TtfRenderer();
			bound.ScrollDirection = ScrollDirection.None;
			bound.Format = "{0:0.0} KB";
			// 3072 divided by 1024 is 3, which "{0:0.0} KB" writes as the same text as plain, so
			// the two canvases match pixel for pixel.
			bound.divide = 1024;
			bound.DataKey = "bytes";
			TtfRenderer plain = new TtfRenderer();
			plain.ScrollDirection = ScrollDirection.None;
			plain.Text = 3.0.ToString("0.0") + " KB";
			bound.Render();
			plain.Render();
			Assert.True(Env.Inked(plain.Canvas, new Rectangle(0, 0, 64, 32)) > 10);
			Assert.Equal(Env.Pattern(plain.Canvas), Env.Pattern(bound.Canvas));

			plain.ScrollDirection = ScrollDirection.Horizontal;
			plain.ScrollSpeed = 10;
			plain.Render();
			string before = Env.Pattern(plain.Canvas);
			// At speed 10, 60 ms is enough for the horizontal scroll to move the text, so the
			// pattern changes.
			Thread.Sleep(60);
			plain.Render();
			Assert.NotEqual(before, Env.Pattern(plain.Canvas));

			// At speed 0 the text must still be drawn in both scroll directions.
			plain.ScrollSpeed = 0;
			foreach (ScrollDirection direction in new ScrollDirection[] { ScrollDirection.Horizontal, ScrollDirection.Vertical })
			{
				plain.ScrollDirection = direction;
				plain.Render();
				Assert.True(Env.Inked(plain.Canvas, new Rectangle(0, 0, 64, 32)) > 10);
			}
		}

		[Fact]
		public void APlotterDrawsTheSamplesItTakesThroughTheDispatchServiceAsBars()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("load", "Test", 0, 100);
			data.SetValue("load", 80.0);
			HistoricDataPlotter plotter = new HistoricDataPlotter();
			plotter.DrawAxis = false;
			plotter.DataKey = "load";
			// A 20 ms interval lets samples arrive soon; WaitFor renders again until the first
			// column is lit.
			plotter.MeasureInteval = 20;
			plotter.Reset();
			Assert.True(Env.WaitFor(delegate { plotter.Render(); return Env.Lit(plotter.Canvas, 1, 20); }));
			// 80 in 0 to 100 is about 25.6 of 32 rows, so bars reach row 20 but not row 2.
			Assert.True(Env.Lit(plotter.Canvas, 62, 20) && !Env.Lit(plotter.Canvas, 1, 2));
		}

		[Fact]
		public void ANumberGivenAsTextIsReadWithADecimalPointWhateverTheCulture()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("level", "Test", 0, 100);
			data.SetValue("level", 25.0);
			BarRenderer bar = new BarRenderer();
			bar.DataKey = "level";
			HistoricDataPlotter plotter = new HistoricDataPlotter();
			plotter.DrawAxis = false;
			plotter.MeasureInteval = 60000;
			plotter.DataKey = "level";
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// de-DE writes a comma as decimal sign; "10.5" must still read as 10.5, which fills
			// about 3.4 rows, leaving row 20 dark where 105 would have filled it.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				data.SetValue("level", "10.5");
				bar.Render();
				plotter.Reset();
				plotter.Render();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.True(Env.Lit(bar.Canvas, 0, 31) && !Env.Lit(bar.Canvas, 0, 20));
			Assert.True(Env.Lit(plotter.Canvas, 62, 31) && !Env.Lit(plotter.Canvas, 62, 20));
		}

		[Fact]
		public void PieScrollingTextAndTestWidgetsDrawTheirShapes()
		{
			Env.Widgets();
			PieRenderer pie = new PieRenderer();
			pie.solid = true;
			pie.Render();
			// A solid pie lights between 300 and 600 of the 2048 canvas pixels.
			Assert.InRange(Env.LitCount(pie.Canvas, new Rectangle(0, 0, 64, 32)), 300, 600);

			TestRender test = new TestRender();
			test.Render();
			Assert.True(Env.Lit(test.Canvas, 0, 0) && Env.Lit(test.Canvas, 63, 31) && Env.Lit(test.Canvas, 32, 0) && !Env.Lit(test.Canvas, 32, 4));

			ScrollingRenderer scroll = new ScrollingRenderer();
			scroll.Render();
			Assert.True(Env.Lit(scroll.Canvas, 0, 31) && !Env.Lit(scroll.Canvas, 32, 16));
			scroll.Text = "Hello world";
			scroll.Render();
			Assert.True(Env.Inked(scroll.Canvas, new Rectangle(0, 0, 64, 16)) > 20 && !Env.Lit(scroll.Canvas, 0, 31));
		}

		[Fact]
		public void AWebImageIsFetchedFromItsUrlAndFetchedAgainEveryRefresh()
		{
			Env.Widgets();
			// Binding port 0 gets a free port from the system; it is released at once for the
			// HttpListener.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			MemoryStream png = new MemoryStream();
			Bitmap white = new Bitmap(8, 8);
			Graphics.FromImage(white).Clear(Color.White);
			white.Save(png, ImageFormat.Png);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			int served = 0;
			Thread server = new Thread(delegate()
			{
				try
				{
					// Serves until Stop in finally makes GetContext throw, which ends the thread
					// through the empty catch.
					while (true)
					{
						HttpListenerContext context = listener.GetContext();
						// The third request fails; the refresh goes on after it.
						if (++served == 3)
							context.Response.StatusCode = 500;
						else
							context.Response.OutputStream.Write(png.ToArray(), 0, (int)png.Length);
						context.Response.Close();
					}
				}
				catch (Exception)
				{
				}
			});
			// A background thread cannot keep the test process alive.
			server.IsBackground = true;
			server.Start();
			try
			{
				WebImageRender web = new WebImageRender();
				web.SetRunMode(RunMode.Design);
				web.Width = 8;
				web.Height = 8;
				web.url = "http://127.0.0.1:" + port + "/image.png";
				web.Render();
				Assert.True(Env.Lit(web.Canvas, 0, 0));
				web.refresh = 50;
				// Four requests mean the widget fetched again after the failed third one.
				Assert.True(Env.WaitFor(delegate { return served >= 4; }));
				web.refresh = 0;
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
