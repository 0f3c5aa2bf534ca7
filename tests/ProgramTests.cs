using System.Collections;
using System.IO;
using System.Windows.Forms;
using CoreWidgets;
using LcdStudio.Core.Services;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	public class ProgramTests
	{
		[Fact]
		public void StartsWithCoreWidgetsInTheToolboxAndStoresItsStringsAtExit()
		{
			Env.Core(Env.Settings);
			File.Delete(CoreService.StringsFile);
			ArrayList names = new ArrayList();
			Env.RunProgram(delegate(LcdStudio.Core.Designer.DesignerForm form)
			{
				foreach (TreeNode item in form.Items)
					names.Add(item.Text);
				Assert.True(((PluginItem)Env.Get<IPluginService>().Registry["CoreWidgets"]).Loaded);
			});
			Assert.Equal(new string[] { "Image", "Web Image", "Clock", "Gauge", "TTF", "Historic data plotter", "Bar", "Bitmapped Bar", "Pie" }, names.ToArray());
			Assert.Contains("lcdstudio.core.designer.designerform.text", File.ReadAllText(CoreService.StringsFile));
			Assert.Null(ServiceManager.GetService(typeof(IPluginService)));
		}
	}
}
