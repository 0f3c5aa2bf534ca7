/*
 * Plugin entry point that registers the core widgets in the designer's toolbox. Initialize runs
 * the base initialization, looks up the toolbox service and loads eleven icons from embedded
 * resources. It adds the icons to the toolbox, then adds each widget type under "Main Widgets"
 * with the ID of its icon. Unload and SerializeSettings do nothing, so the plugin keeps no
 * settings of its own.
 */
using System;
using System.Xml;
using System.Drawing;
using LcdStudio.CoreInterfaces;
using System.Configuration;
using System.Reflection;

namespace CoreWidgets
{
    public class CoreWidgets : AbstractPlugin
    {

        public CoreWidgets()
        {
        }
    
        public override void Unload(XmlNode configNode)
        {
        }

        public override void SerializeSettings(XmlNode configNode)
        {
        }

        public System.Drawing.Image GetImageResource(string name)
        {
            // The name must match an embedded resource exactly, including the CoreWidgets prefix;
            // the icon is read at 32 by 32 and copied to a new bitmap, so the stream and icon can
            // be released before the bitmap is used.
            using (System.IO.Stream stream = this.GetType().Assembly.GetManifestResourceStream(name))
            using (Icon i = new Icon(stream, 32, 32))
                return i.ToBitmap();
        }

        public override void Initialize(XmlNode configNode)
        {
            base.Initialize(configNode);

            IToolboxView toolboxView = (IToolboxView)ServiceManager.GetService(typeof(IToolboxView));
            IGuiService guiService = (IGuiService)ServiceManager.GetService(typeof(IGuiService));
            Image flower = GetImageResource("CoreWidgets.flower1.ico");
            Image bars = GetImageResource("CoreWidgets.bars.ico");
            Image clock = GetImageResource("CoreWidgets.clock.ico");
            Image font = GetImageResource("CoreWidgets.font.ico");
            Image gauge = GetImageResource("CoreWidgets.gauge.ico");
            Image ttf = GetImageResource("CoreWidgets.ttf.ico");
            Image picture = GetImageResource("CoreWidgets.picture.ico");
            Image WebImage = GetImageResource("CoreWidgets.WebImage.ico");
            Image windowbg = GetImageResource("CoreWidgets.window.ico");
            Image bar = GetImageResource("CoreWidgets.bar.ico");
            Image pie = GetImageResource("CoreWidgets.Pie.ico");

            // The 3D WaveFront item is listed only when the appSettings key EnableWaveFront has
            // the value "42"; an absent key leaves it out.
            bool enableWaveFront = (ConfigurationManager.AppSettings["EnableWaveFront"] == "42");

            // Without a toolbox service no widgets are registered, though the icons have already
            // been loaded.
            if (toolboxView != null)
            {
                // Each icon is added in sequence and the returned IDs are used by AddItem. The
                // flower icon's ID is discarded, and the historic plotter uses the bars icon.
                toolboxView.AddIcon(flower);
                int barsId = toolboxView.AddIcon(bars);
                int clockId = toolboxView.AddIcon(clock);
                int fontId = toolboxView.AddIcon(font);
                int gaugeId = toolboxView.AddIcon(gauge);
                int ttfId = toolboxView.AddIcon(ttf);
                int pictureId = toolboxView.AddIcon(picture);


                // The window icon's ID is not assigned to any item.
                toolboxView.AddIcon(windowbg);
                int barId = toolboxView.AddIcon(bar);
                int pieId = toolboxView.AddIcon(pie);
                
                int webImageId = toolboxView.AddIcon(WebImage);

                toolboxView.AddItem("Main Widgets", "Image", pictureId, typeof(ImageRender));
                toolboxView.AddItem("Main Widgets", "Web Image", webImageId, typeof(WebImageRender));
                toolboxView.AddItem("Main Widgets", "Clock", clockId, typeof(ClockRenderer));
                toolboxView.AddItem("Main Widgets", "Gauge", gaugeId, typeof(GaugeRenderer));
                // The TTF item uses the font icon; the ttf icon's ID goes to the WaveFront item
                // below.
                toolboxView.AddItem("Main Widgets", "TTF", fontId, typeof(TtfRenderer));
                toolboxView.AddItem("Main Widgets", "Historic data plotter", barsId, typeof(HistoricDataPlotter));
                toolboxView.AddItem("Main Widgets", "Bar", barId, typeof(BarRenderer));
                // Both bar widgets share the bar icon.
                toolboxView.AddItem("Main Widgets", "Bitmapped Bar", barId, typeof(ImageBar));

                toolboxView.AddItem("Main Widgets", "Pie", pieId, typeof(PieRenderer));

                if(enableWaveFront)
                    toolboxView.AddItem("Main Widgets", "3d WaveFront Object", ttfId, typeof(WaveFrontRenderer));
            }
        }
    }    
}
