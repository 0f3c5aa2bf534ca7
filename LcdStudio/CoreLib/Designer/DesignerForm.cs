/*
 * The designer window: the toolbox the plug-ins fill, the preview of the display with the design's
 * widgets, the property grid of the selected widget and, beside it, the widget's own editor panel.
 * The design is kept in the settings under Design, one Widget element per widget that names its
 * type and holds the widget as XmlSerializer writes it.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using CoreInterfaces;
using LcdStudio.Base;
using LcdStudio.Core.InternalPlugins;
using LcdStudio.Core.Services;
using LcdStudio.CoreInterfaces;

namespace LcdStudio.Core.Designer
{
	/// <summary>
	/// Widgets in _Widgets are drawn in list order, so later ones cover earlier ones and are the
	/// ones picked by a click. A 100 ms timer renders every widget and repaints the preview, which
	/// composes the display and scales it by Zoom. Selecting a widget swaps both the property grid
	/// object and the editor panel.
	/// </summary>
	public class DesignerForm : Form, IToolboxView, ILcdService
	{
		/// <summary>
		/// Preview pixels per display pixel; mouse positions are divided by it.
		/// </summary>
		private const int Zoom = 3;

		private ImageList _ImageList = new ImageList();
		/// <summary>
		/// Toolbox nodes by the id AddItem returns; a removed entry leaves a null slot so other ids
		/// keep their index.
		/// </summary>
		private ArrayList _Items = new ArrayList();
		private TreeView _Toolbox = new TreeView();
		private PictureBox _Preview = new PictureBox();
		private PropertyGrid _Grid = new PropertyGrid();
		private Panel _EditorPanel = new Panel();
		private Timer _Timer = new Timer();
		private ArrayList _Widgets = new ArrayList();
		private AbstractWidget _Selected;
		private AbstractGraphicDisplay _Display;

		public DesignerForm()
		{
			Text = "LcdStudio";
			ClientSize = new Size(1180, 420);
			KeyPreview = true;
			// The preview is sized once, from the display: a 128x64 display gives a 384x192
			// preview.
			_Display = (AbstractGraphicDisplay)((IDisplayManager)ServiceManager.GetService(typeof(IDisplayManager))).GetDisplay().Display;

			Panel previewArea = new Panel();
			previewArea.Dock = DockStyle.Fill;
			previewArea.AutoScroll = true;
			_Preview.Size = new Size(_Display.Width * Zoom, _Display.Height * Zoom);
			_Preview.Location = new Point(8, 8);
			_Preview.Paint += new PaintEventHandler(PaintPreview);
			_Preview.MouseDown += new MouseEventHandler(PreviewMouseDown);
			previewArea.Controls.Add(_Preview);

			_ImageList.ImageSize = new Size(32, 32);
			_ImageList.ColorDepth = ColorDepth.Depth32Bit;
			_Toolbox.ImageList = _ImageList;
			_Toolbox.Dock = DockStyle.Left;
			_Toolbox.Width = 200;
			_Toolbox.DoubleClick += new EventHandler(ToolboxDoubleClick);

			_Grid.Dock = DockStyle.Right;
			_Grid.Width = 280;
			_EditorPanel.Dock = DockStyle.Right;
			_EditorPanel.Width = 180;

			Controls.Add(previewArea);
			Controls.Add(_Grid);
			Controls.Add(_EditorPanel);
			Controls.Add(_Toolbox);

			IEventService events = (IEventService)ServiceManager.GetService(typeof(IEventService));
			// Lets the grid follow changes the selected widget makes to itself.
			events.SubscribeEvent(typeof(WidgetChanged), new EventCallback(OnWidgetChanged));

			// A Windows Forms timer, so rendering and repainting run on the window's thread ten
			// times a second.
			_Timer.Interval = 100;
			_Timer.Tick += new EventHandler(TimerTick);
			_Timer.Start();
		}

		#region IToolboxView
		public ImageList ImageList
		{
			get { return _ImageList; }
		}

		public ArrayList Items
		{
			get { return _Items; }
		}

		public int AddIcon(Image ic)
		{
			_ImageList.Images.Add(ic);
			// An icon's id is its position in the list, which AddItem takes as iconID.
			return _ImageList.Images.Count - 1;
		}

		/// <summary>
		/// The entry is a node under its tab's node; its Tag is the widget type.
		/// </summary>
		public int AddItem(string TabName, string ItemName, int iconID, Type Type)
		{
			// Tabs are top-level nodes keyed by their name; the first item of a tab creates its
			// node.
			TreeNode[] tabs = _Toolbox.Nodes.Find(TabName, false);
			TreeNode tab = tabs.Length > 0 ? tabs[0] : _Toolbox.Nodes.Add(TabName, TabName);
			TreeNode item = tab.Nodes.Add(ItemName, ItemName, iconID, iconID);
			item.Tag = Type;
			tab.Expand();
			// The id is the node's index in _Items, which RemoveItem takes.
			return _Items.Add(item);
		}

		public int RemoveItem(int Id)
		{
			((TreeNode)_Items[Id]).Remove();
			_Items[Id] = null;
			return Id;
		}
		#endregion

		#region ILcdService
		public void Initialize()
		{
		}

		public void Unload()
		{
			// Only stops the timer; the widgets stay as they are.
			_Timer.Stop();
		}

		public string Description
		{
			get { return "Designer window"; }
		}
		#endregion

		public ArrayList Widgets
		{
			get { return _Widgets; }
		}

		public AbstractWidget Selected
		{
			get { return _Selected; }
		}

		/// <summary>
		/// Creates a widget of the type in design mode and keeps and selects it when its AfterDrop
		/// accepts the drop.
		/// </summary>
		public AbstractWidget AddWidget(Type type)
		{
			AbstractWidget widget = (AbstractWidget)Activator.CreateInstance(type);
			widget.SetRunMode(RunMode.Design);
			// A widget whose AfterDrop returns false is disposed and not added.
			if (!widget.AfterDrop())
			{
				widget.Dispose();
				return null;
			}
			_Widgets.Add(widget);
			SelectWidget(widget);
			return widget;
		}

		public void SelectWidget(AbstractWidget widget)
		{
			_Selected = widget;
			_Grid.SelectedObject = widget;
			// The previous editor is disposed before the new one is created.
			foreach (Control c in _EditorPanel.Controls)
				c.Dispose();
			_EditorPanel.Controls.Clear();
			if (widget != null)
			{
				// Inherited attributes count, and only the first is used; its EditorType must be a
				// Control that implements IFriendlyEditor.
				object[] editors = widget.GetType().GetCustomAttributes(typeof(LcdStudioWidgetEditorAttribute), true);
				if (editors.Length > 0)
				{
					Control editor = (Control)Activator.CreateInstance(((LcdStudioWidgetEditorAttribute)editors[0]).EditorType);
					((IFriendlyEditor)editor).UpdateData(widget);
					editor.Dock = DockStyle.Fill;
					_EditorPanel.Controls.Add(editor);
				}
			}
			// Repaints so the selection outline moves.
			_Preview.Invalidate();
		}

		public void RemoveSelected()
		{
			AbstractWidget widget = _Selected;
			if (widget == null)
				return;
			// Deselects first, so the grid and editor panel let go of the widget before it is
			// disposed.
			SelectWidget(null);
			_Widgets.Remove(widget);
			widget.Dispose();
		}

		/// <summary>
		/// Renders every widget into its canvas.
		/// </summary>
		public void RenderAll()
		{
			// Iterates over a copy, so the list can change meanwhile; a widget that throws is
			// logged and the rest still render.
			foreach (AbstractWidget widget in _Widgets.ToArray())
			{
				try
				{
					lock (widget.Canvas)
					{
						widget.Render();
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("Error rendering " + widget.GetType().Name + ": " + e.Message);
				}
			}
		}

		/// <summary>
		/// The display as the design shows on it: the background colour with each widget's canvas
		/// drawn at its place, turned by its Rotation and composed with its CompositingMode.
		/// </summary>
		public Bitmap Compose()
		{
			Bitmap screen = new Bitmap(_Display.Width, _Display.Height);
			Graphics g = Graphics.FromImage(screen);
			g.Clear(CoreSettings.ColorBackGround);
			foreach (AbstractWidget widget in _Widgets.ToArray())
			{
				Bitmap canvas;
				lock (widget.Canvas)
				{
					// The clone is taken under the lock, so turning and drawing it run on a copy
					// while the widget can render again.
					canvas = (Bitmap)widget.Canvas.Clone();
				}
				// Only 90, 180 and 270 turn the canvas; any other value draws it unturned.
				canvas.RotateFlip(Turn(widget.Rotation));
				g.CompositingMode = widget.CompositingMode;
				g.DrawImageUnscaled(canvas, widget.X, widget.Y);
				canvas.Dispose();
			}
			g.Dispose();
			return screen;
		}

		private static RotateFlipType Turn(int rotation)
		{
			switch (rotation)
			{
				case 90:
					return RotateFlipType.Rotate90FlipNone;
				case 180:
					return RotateFlipType.Rotate180FlipNone;
				case 270:
					return RotateFlipType.Rotate270FlipNone;
				default:
					return RotateFlipType.RotateNoneFlipNone;
			}
		}

		public void LoadDesign()
		{
			// Each Widget element's Type attribute names the type, and its first child holds the
			// serialized widget.
			XmlNodeList nodes = Settings.DocumentElement.SelectNodes("Design/Widget");
			foreach (XmlElement node in nodes)
			{
				try
				{
					// Passing true makes an unknown type throw into the catch, so that widget is
					// skipped and the rest still load.
					Type type = Type.GetType(node.GetAttribute("Type"), true);
					AbstractWidget widget = (AbstractWidget)new XmlSerializer(type).Deserialize(new XmlNodeReader(node.FirstChild));
					widget.SetRunMode(RunMode.Design);
					// Loaded widgets are added to those already present, without AfterDrop and
					// without selecting them.
					_Widgets.Add(widget);
				}
				catch (Exception e)
				{
					Console.WriteLine("Error loading widget " + node.GetAttribute("Type") + ": " + e.Message);
				}
			}
		}

		public void SaveDesign()
		{
			IConfigurationService cfg = (IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService));
			XmlElement root = Settings.DocumentElement;
			XmlNode design = root.SelectSingleNode("Design");
			// The previous Design element is replaced whole.
			if (design != null)
				root.RemoveChild(design);
			design = root.AppendChild(Settings.CreateElement("Design"));
			foreach (AbstractWidget widget in _Widgets)
			{
				Type type = widget.GetType();
				XmlElement node = Settings.CreateElement("Widget");
				// Full name plus assembly name lets Type.GetType in LoadDesign find the type in
				// its own assembly.
				node.SetAttribute("Type", type.FullName + ", " + type.Assembly.GetName().Name);
				// The serialized widget becomes the element's only child, which LoadDesign reads
				// back as FirstChild.
				node.AppendChild(cfg.Serialize(widget, new XmlSerializer(type)));
				design.AppendChild(node);
			}
		}

		private static XmlDocument Settings
		{
			get { return ((IConfigurationService)ServiceManager.GetService(typeof(IConfigurationService))).Settings; }
		}

		private void TimerTick(object sender, EventArgs e)
		{
			RenderAll();
			_Preview.Invalidate();
		}

		private void PaintPreview(object sender, PaintEventArgs e)
		{
			Bitmap screen = Compose();
			// Nearest-neighbour scaling with half-pixel offset keeps each display pixel a sharp
			// Zoom by Zoom block.
			e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
			e.Graphics.DrawImage(screen, 0, 0, screen.Width * Zoom, screen.Height * Zoom);
			screen.Dispose();
			// The red outline marks the selected widget in preview coordinates; the -1 keeps it
			// inside the widget's area.
			if (_Selected != null)
				e.Graphics.DrawRectangle(Pens.Red, _Selected.X * Zoom, _Selected.Y * Zoom, _Selected.Width * Zoom - 1, _Selected.Height * Zoom - 1);
		}

		private void PreviewMouseDown(object sender, MouseEventArgs e)
		{
			// Example: a click at (31, 10) with Zoom 3 maps to display pixel (10, 3).
			Point p = new Point(e.X / Zoom, e.Y / Zoom);
			AbstractWidget hit = null;
			foreach (AbstractWidget widget in _Widgets)
			{
				// The last widget containing the point wins, which is the one drawn on top.
				if (widget.rect.Contains(p))
					hit = widget;
			}
			SelectWidget(hit);
			// The preview takes no focus; moving it off the grid lets Delete reach the design.
			_Toolbox.Focus();
		}

		private void ToolboxDoubleClick(object sender, EventArgs e)
		{
			TreeNode node = _Toolbox.SelectedNode;
			if (node != null && node.Tag is Type)
				AddWidget((Type)node.Tag);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			// Delete is ignored while the grid or editor panel has focus, so it still edits text
			// there.
			if (e.KeyCode == Keys.Delete && !_Grid.ContainsFocus && !_EditorPanel.ContainsFocus)
				RemoveSelected();
		}

		/// <summary>
		/// Posted from any thread; the grid is refreshed on the window's own.
		/// </summary>
		private void OnWidgetChanged(CoreEvent e)
		{
			// Only the selected widget's own changes matter, and BeginInvoke needs the window
			// handle to exist.
			if (e.Sender == _Selected && _Selected != null && IsHandleCreated)
				BeginInvoke(new MethodInvoker(_Grid.Refresh));
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Closing the designer also stops the core service.
			_Timer.Stop();
			ICoreService core = (ICoreService)ServiceManager.GetService(typeof(ICoreService));
			if (core != null)
				core.Stop();
		}
	}
}
