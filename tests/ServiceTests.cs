/*
 * Tests for the core service layer, driven through the static ServiceManager and the Env helper.
 * They cover lookup by interface, removal and unloading, event subscription, data items and their
 * groups, scripted items, a timed data plugin, plugin settings kept in the configuration file, the
 * preview colours and the plugin list text. Most tests start from Env.Core or Env.Widgets, because
 * registered services and CoreSettings colours are process-wide. Each test therefore depends on
 * that setup call rather than on running after another test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml;
using LcdStudio.Base;
using LcdStudio.Core.Services;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	public class ServiceTests
	{
		/// <summary>
		/// A service whose Unload throws, used to check that UnloadAllServices(true) still returns
		/// when one service fails.
		/// </summary>
		class Failing : AbstractLcdStudioService
		{
			public override void Unload()
			{
				throw new InvalidOperationException();
			}
		}

		[Fact]
		public void CoreServicesAreFoundByInterfaceAndGoneAfterUnloadingAll()
		{
			Env.Core(null);
			Assert.IsType<ConfigurationService>(ServiceManager.GetService(typeof(IConfigurationService)));
			Assert.IsType<EventService>(ServiceManager.GetService(typeof(IEventService)));
			Assert.IsType<CoreService>(ServiceManager.GetService(typeof(ICoreService)));
			Assert.IsType<PluginService>(ServiceManager.GetService(typeof(IPluginService)));
			Assert.Equal("LcdStudio", Env.Get<IConfigurationService>().Settings.DocumentElement.Name);
			// RemoveService takes the service instance, so the lookup result is cast to
			// ILcdService first.
			ServiceManager.RemoveService((ILcdService)ServiceManager.GetService(typeof(IPluginService)));
			Assert.Null(ServiceManager.GetService(typeof(IPluginService)));
			// Unloading with false empties the registry and leaves the settings file on disk;
			// after unloading with true, an ICoreService can be looked up again.
			ServiceManager.UnloadAllServices(false);
			Assert.Empty(ServiceManager.GetServices());
			Assert.True(File.Exists(ConfigurationService.FileName));
			ServiceManager.UnloadAllServices(true);
			Assert.NotNull(ServiceManager.GetService(typeof(ICoreService)));

			ServiceManager.AddService(new Failing());
			// The unload runs on a background thread so a hang caused by Failing makes the
			// five-second Join fail the test instead of blocking it, and the background flag does
			// not keep the process alive.
			Thread unload = new Thread(delegate() { ServiceManager.UnloadAllServices(true); });
			unload.IsBackground = true;
			unload.Start();
			Assert.True(unload.Join(5000));
		}

		/// <summary>
		/// Counts Heard calls; xUnit builds a new instance for each test, so it starts at zero.
		/// </summary>
		int _Heard;
		private void Heard(CoreEvent e)
		{
			_Heard++;
		}

		[Fact]
		public void AnEventReachesItsSubscribersUntilUnsubscribed()
		{
			Env.Core(null);
			IEventService events = Env.Get<IEventService>();
			events.SubscribeEvent(typeof(NewDataItemEvent), new EventCallback(Heard));
			events.PostEvent(new NewDataItemEvent(this, "a"));
			// A post of another event type must not reach Heard, so the count stays 1 after two
			// posts.
			events.PostEvent(new RemoveDataItemEvent(this, "a"));
			Assert.Equal(1, _Heard);
			// A fresh delegate for the same method and target is expected to match the earlier
			// subscription and remove it.
			events.UnsubscribeEvent(typeof(NewDataItemEvent), new EventCallback(Heard));
			events.PostEvent(new NewDataItemEvent(this, "a"));
			Assert.Equal(1, _Heard);
		}

		[Fact]
		public void DataItemsAreRegisteredSetHeardAndRemovedWithTheirGroup()
		{
			IDataService data = Env.Widgets();
			string removed = null;
			// Records the key of the last removed item; it is checked after the group is
			// unregistered.
			Env.Get<IEventService>().SubscribeEvent(typeof(RemoveDataItemEvent), delegate(CoreEvent e) { removed = ((RemoveDataItemEvent)e).Key; });
			int group = data.RegisterGroup();
			// Each RegisterGroup call must give a different id.
			Assert.NotEqual(group, data.RegisterGroup());
			data.RegisterVariable(group, "cpu", "System", 0, 100);
			// This item has no group, so it must survive UnRegisterGroup below; with "cpu" it
			// makes the two keys counted later.
			data.RegisterVariable("other", "System");
			LcdDataItem item = data.GetItem("cpu");
			Assert.True(item.HasMinMax);
			Assert.Equal(100, item.max);
			object heard = null;
			item.OnDataChanged += delegate(LcdDataItem i) { heard = i.Value; };
			data.SetValue("cpu", 42.0);
			Assert.Equal(42.0, heard);
			// GetValue hands back a copy: setting its Value to 1.0 leaves the stored value at
			// 42.0.
			LcdDataItem copy = data.GetValue("cpu");
			copy.Value = 1.0;
			Assert.Equal(42.0, data.GetItem("cpu").Value);
			Assert.True(data.LastUsed("cpu") > DateTime.Now.AddMinutes(-1));
			Assert.Equal(2, data.Keys.Count);
			data.UnRegisterGroup(group);
			Assert.Null(data.GetItem("cpu"));
			Assert.Null(data.GetValue("cpu"));
			Assert.Equal("cpu", removed);
			Assert.NotNull(data.GetItem("other"));
		}

		/// <summary>
		/// A scripted item "twice" whose value is double the item "a", or -1.0 when "a" is missing
		/// or not a double; for example, a = 3.0 gives 6.0.
		/// </summary>
		class Twice : ScriptedDataItem
		{
			public Twice() : base("twice", "Test")
			{
			}

			protected override object eval()
			{
				object a = GetData("a");
				return a is double ? (double)a * 2 : -1.0;
			}
		}

		[Fact]
		public void AScriptedItemFollowsTheItemsItReadsAndPicksARemovedItemUpAgain()
		{
			IDataService data = Env.Widgets();
			data.RegisterVariable("a", "Test");
			data.SetValue("a", 1.0);
			// Constructing the item registers it. Its value follows later changes to "a", falls to
			// -1.0 once "a" is gone, and picks "a" up again after it is re-registered (5.0 gives
			// 10.0). Dispose removes the item.
			Twice twice = new Twice();
			Assert.Equal(2.0, data.GetItem("twice").Value);
			data.SetValue("a", 3.0);
			Assert.Equal(6.0, data.GetItem("twice").Value);
			data.UnregisterVariable("a");
			Assert.Equal(-1.0, data.GetItem("twice").Value);
			data.RegisterVariable("a", "Test");
			data.SetValue("a", 5.0);
			Assert.Equal(10.0, data.GetItem("twice").Value);
			twice.Dispose();
			Assert.Null(data.GetItem("twice"));
		}

		/// <summary>
		/// A data plugin that registers "count" in its own Group and sets it to 1, 2, 3 and so on,
		/// one step per UpdateData call.
		/// </summary>
		public class Counter : AbstractDataPlugin
		{
			int _Count;

			public override void RegisterData(IDataService ds)
			{
				UpdateInterval = 30;
				ds.RegisterVariable(Group, "count", "Test");
			}

			public override void UpdateData(IDataService ds)
			{
				ds.SetValue("count", ++_Count);
			}
		}

		[Fact]
		public void ADataPluginRegistersUpdatesThroughTheDispatchServiceAndReleasesItsGroup()
		{
			IDataService data = Env.Widgets();
			IPluginService plugins = Env.Get<IPluginService>();
			plugins.Load(typeof(Counter), "counter");
			// Polls until at least three updates have run; the int check covers the value before
			// the first update.
			Assert.True(Env.WaitFor(delegate { LcdDataItem i = data.GetItem("count"); return i != null && i.Value is int && (int)i.Value >= 3; }));
			plugins.UnloadAll();
			Assert.Null(data.GetItem("count"));
			Assert.Empty(plugins.Registry);
		}

		public class Options
		{
			public string Name;
		}

		/// <summary>
		/// A plugin whose settings object is an Options, with Name defaulted to "default" by
		/// InitializeSettings.
		/// </summary>
		public class Configured : AbstractPlugin
		{
			public override Type ConfigType
			{
				get { return typeof(Options); }
			}

			public override void InitializeSettings()
			{
				((Options)Settings).Name = "default";
			}
		}

		[Fact]
		public void PluginSettingsAreStoredInTheSettingsFileAndHandedBackAtTheNextLoad()
		{
			Env.Core(null);
			Configured plugin = (Configured)Env.Get<IPluginService>().Load(typeof(Configured), "configured");
			Assert.Equal("default", ((Options)plugin.Settings).Name);
			((Options)plugin.Settings).Name = "changed";
			// SerializeAll has to run before the unload for the changed Name to reach the file.
			// The XPath shows the layout: a Plugin element keyed by its ID attribute, holding the
			// serialized Options element.
			Env.Get<IPluginService>().SerializeAll();
			ServiceManager.UnloadAllServices(true);
			XmlDocument file = new XmlDocument();
			file.Load(ConfigurationService.FileName);
			Assert.Equal("changed", file.SelectSingleNode("LcdStudio/Plugins/Plugin[@ID='configured']/Options/Name").InnerText);
			plugin = (Configured)Env.Get<IPluginService>().Load(typeof(Configured), "configured");
			Assert.Equal("changed", ((Options)plugin.Settings).Name);

			// With unrelated stored content, the next Load must still hand back an Options
			// settings object.
			Env.Get<IConfigurationService>().Settings.SelectSingleNode("LcdStudio/Plugins/Plugin[@ID='configured']").InnerXml = "<Other/>";
			plugin = (Configured)Env.Get<IPluginService>().Load(typeof(Configured), "configured");
			Assert.IsType<Options>(plugin.Settings);
		}

		[Fact]
		public void CoreSettingsTakesThePreviewColoursFromTheSettings()
		{
			// Creating CoreSettings sets the static preview colours. A Preview color of 2 gives
			// black on light grey, while settings with no Preview element give white on blue.
			Env.Core("<LcdStudio><Preview color=\"2\"/></LcdStudio>");
			new CoreSettings();
			Assert.Equal(Color.Black, CoreSettings.ColorOn);
			Assert.Equal(Color.LightGray, CoreSettings.ColorBackGround);
			Env.Core(null);
			new CoreSettings();
			Assert.Equal(Color.White, CoreSettings.ColorOn);
			Assert.Equal(Color.Blue, CoreSettings.ColorBackGround);
		}

		[Fact]
		public void TheLogLevelComesFromTheAppSettings()
		{
			Assert.Equal(3, CoreInterfaces.LcdDebug.LogLevel);
		}

		[Fact]
		public void APluginItemShowsItsIdPaddedBeforeItsDescription()
		{
			// ToString puts the padded ID first and a space and tab before the description, giving
			// "Core ...  \tWidgets".
			PluginItem item = new PluginItem();
			item.ID = "Core";
			item.Description = "Widgets";
			string text = item.ToString();
			Assert.StartsWith("Core ", text);
			Assert.EndsWith(" \tWidgets", text);
		}
	}
}
