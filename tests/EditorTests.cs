/*
 * Checks that the rotation, divider, format and text editors return the picked entry only when the
 * provider is the grid's PropertyDescriptorGridEntry; through OtherProvider the value passed in
 * comes back.
 */
using System;
using System.Windows.Forms.PropertyGridInternal;
using CorePlugins.Gui;
using CoreWidgets;
using LcdStudio.CoreInterfaces;
using Xunit;

namespace Tests
{
	public class EditorTests
	{
		/// <summary>
		/// A provider of another type than the property grid's entry, with the same editor service.
		/// </summary>
		class OtherProvider : IServiceProvider
		{
			public PropertyDescriptorGridEntry Grid;

			public object GetService(Type serviceType)
			{
				return Grid.GetService(serviceType);
			}
		}

		[Fact]
		public void TheDropDownEditorsReturnTheChosenEntryOnlyFromThePropertyGrid()
		{
			IDataService data = Env.Widgets();
			PropertyDescriptorGridEntry grid = new PropertyDescriptorGridEntry();
			OtherProvider other = new OtherProvider();
			other.Grid = grid;
			grid.Pick = 2;
			Assert.Equal(180, new RotationEditor().EditValue(grid, grid, 0));
			// The same editor service is reached through OtherProvider, yet the value 0 is
			// returned unchanged.
			Assert.Equal(0, new RotationEditor().EditValue(grid, other, 0));
			grid.Pick = 1;
			Assert.Equal(1024.0 * 1024, new DividerEditor().EditValue(grid, grid, 0.0));
			// Pick -1 closes the list without a choice, so the 8.0 passed in is returned.
			grid.Pick = -1;
			Assert.Equal(8.0, new DividerEditor().EditValue(grid, grid, 8.0));

			data.RegisterVariable("when", "Test");
			data.SetValue("when", DateTime.Now);
			TtfRenderer ttf = new TtfRenderer();
			ttf.DataKey = "when";
			// The format editor reads the widget from the provider; entry 1 for a DateTime item
			// yields a date format.
			grid.Widget = ttf;
			grid.Pick = 1;
			Assert.Equal("{0:M-d-yy}", new FormatTypeEditor().EditValue(grid, grid, "{0}"));
			grid.Text = "two\nlines";
			Assert.Equal("two\nlines", new TextTypeEditor().EditValue(grid, grid, "old"));
		}
	}
}
