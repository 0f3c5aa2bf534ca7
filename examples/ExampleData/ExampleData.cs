using System;
using LcdStudio.CoreInterfaces;

namespace ExampleData
{
	/// <summary>
	/// A short data plug-in: the time, the seconds of the minute (0 to 59) and a few lines of text,
	/// set again every second, and one computed item, the seconds left in the minute.
	/// </summary>
	public class ExampleData : AbstractDataPlugin
	{
		private SecondsLeft _SecondsLeft;

		public override void RegisterData(IDataService ds)
		{
			UpdateInterval = 1000;
			ds.RegisterVariable(Group, "Example.Time", "Example");
			ds.RegisterVariable(Group, "Example.Seconds", "Example", 0, 59);
			ds.RegisterVariable(Group, "Example.Text", "Example");
			UpdateData(ds);
			_SecondsLeft = new SecondsLeft();
		}

		public override void UpdateData(IDataService ds)
		{
			DateTime now = DateTime.Now;
			ds.SetValue("Example.Time", now);
			ds.SetValue("Example.Seconds", (double)now.Second);
			ds.SetValue("Example.Text", "Hello from the example\nIt is " + now.ToShortTimeString() + "\nDay " + now.DayOfYear + " of the year");
		}

		public override void Unload(System.Xml.XmlNode configNode)
		{
			if (_SecondsLeft != null)
				_SecondsLeft.Dispose();
			base.Unload(configNode);
		}
	}

	/// <summary>
	/// Recomputed whenever Example.Seconds changes.
	/// </summary>
	public class SecondsLeft : ScriptedDataItem
	{
		public SecondsLeft() : base("Example.SecondsLeft", "Example")
		{
		}

		protected override object eval()
		{
			object seconds = GetData("Example.Seconds");
			if (seconds is double)
				return 60 - (double)seconds;
			return 0.0;
		}
	}
}
