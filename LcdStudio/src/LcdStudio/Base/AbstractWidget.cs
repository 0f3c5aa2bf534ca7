/*
 * Base class for placed widgets. It keeps the bounds in _Rect, a 32-bit ARGB canvas of the same
 * size, the compositing mode, the rotation and the bound data item. Changing the bounds or the
 * compositing mode posts a WidgetChanged event and marks the widget dirty. A resize recreates the
 * canvas and, in designer mode, renders into it at once. The bound item is held both as an object
 * and as its key, so a widget loaded with only DataKey can bind the item later, once the data
 * service has it.
 */
using CorePlugins.BaseClasses.Widget;
using LcdStudio.CoreInterfaces;
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.ComponentModel;
using CorePlugins.Gui;
using DisplayNameAttribute = CorePlugins.BaseClasses.Widget.DisplayNameAttribute;

namespace LcdStudio.Base
{
	[Serializable]
	public abstract class AbstractWidget : GlobalizedObject, IDisposable
	{
		private bool _Dirty;
		private Rectangle _Rect;

		private System.Drawing.Drawing2D.CompositingMode _CompositingMode;
		private int _Rotation;


		[XmlIgnore]
		[System.ComponentModel.Browsable(false)]

		public bool Dirty
		{
			get {return _Dirty;}
			set 
			{
				_Dirty=value;
				
				}
		}

		public virtual void SetRunMode (RunMode mode)
		{
			_RunMode = mode;
		}
		/// <summary>
		/// The finally block marks the widget dirty even when the event service is missing or
		/// posting throws.
		/// </summary>
		protected void SetDirty()
		{
			try 
			{
				IEventService events = (IEventService)ServiceManager.GetService(typeof(IEventService));
				events.PostEvent(new WidgetChanged(this));
			}
			catch 
			{
				System.Console.WriteLine("hmmmz");
			}
			finally 
			{
				_Dirty = true;
			}
		}

		[Category("Drawing")]
		[Editor(typeof(RotationEditor),typeof(UITypeEditor))]
		[DisplayName("Widget Rotation")]
		public int Rotation
		{
			get {return _Rotation;}
			set {_Rotation = value;}
		}
	
		[Category("Drawing")]
		public System.Drawing.Drawing2D.CompositingMode CompositingMode
		{
			get {return _CompositingMode;}
			set {_CompositingMode = value;SetDirty();}
		}

		[XmlIgnore]
		[Browsable(false)]
		public Bitmap Canvas
		{
			get {return _Canvas;}
		}

		
		[XmlIgnore]
		[Category("Location")]
		public int X
		{
			get { return _Rect.Left;}
			set 
			{
					_Rect = new Rectangle(value, _Rect.Top, _Rect.Width, _Rect.Height);
                    SetDirty();
			}
		}

		[XmlIgnore]
		[Category("Location")]
		public int Y
		{
			get { return _Rect.Top;}
			set 
			{
					_Rect = new Rectangle( _Rect.Left,value,  _Rect.Width, _Rect.Height);
					SetDirty();
			}
		}
		
		[XmlIgnore]
		[Category("Location")]
		public int Width
		{
			get { return _Rect.Width;}
			set 
			{
				// Sizes of zero or below are ignored; a valid size goes through rect rather than
				// _Rect so the canvas is rebuilt at the new size.
				if (value>0)
				{
					rect = new Rectangle( _Rect.Left, _Rect.Top,  value, _Rect.Height);
					SetDirty();
				}
			}
		}

		[XmlIgnore]
		[Category("Location")]
		public int Height
		{
			get { return _Rect.Height;}
			set 
			{
				if (value>0)
				{
					rect = new Rectangle(_Rect.Left, _Rect.Top, _Rect.Width,  value);
					SetDirty();
				}
			}
		}
		[Browsable(false)]
		public Rectangle rect 
		{
			get{ return _Rect;} 
			set	
			{ 
				try 
				{
					// Assigning an equal rectangle does nothing, so no canvas is rebuilt and no
					// event is posted.
					if (_Rect!=value)
					{
						Bitmap old = _Canvas;
						_Canvas = new Bitmap(value.Width,value.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
						_Rect = value; 
						if (old != null)
							old.Dispose();
						SetDirty();
						if (_RunMode==RunMode.Design) 
						{
							lock (_Canvas)
							{
								Render();
							}
						}
					}
				}
				catch (Exception e) 
				{
					Console.WriteLine("Error setting rectangle " + e.ToString());

				} 
			}
		}

		// when a widget is bound or unbound, reset should be called
		public virtual void Reset()
		{}

        public virtual void Render()
        {}

        [XmlIgnore]
		[Browsable(false)]
		public virtual System.Drawing.Size preferredSize
		{
			get {return new Size(64,32);}
		}

		public virtual bool AcceptsData(LcdDataItem i)
		{
			return false;
		}

		public virtual bool AfterDrop()
		{
			return true;
		}

		public virtual bool SetData(LcdDataItem i)
		{
			Data = i;
			_DataKey = i.Key;
			return true;
		}

		string _DataKey="";

		#region Data
		[Editor(typeof(LcdDataItemEditor),typeof(UITypeEditor))]
		[XmlIgnore]
		[DisplayName("Data Item")]
		[Category("Data")]
		public LcdDataItem LcdDataItem
		{
				get 
				{
				// When only the key is known, the item is looked up on first read and bound
				// through SetData, so a saved widget loaded before its data exists still binds
				// once the item appears.
				if (Data == null && _DataKey != null)
				{
					IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
					LcdDataItem item = data.GetItem(_DataKey);
					if (item!=null)
					{
						SetData(item);
						SetDirty();					
					}
				}
				return Data;
			}
			set
			{
				if (value!=null)
				{
					_DataKey = value.Key;
				}
				else
				{
					// Clearing stores an empty key; this setter calls neither SetData nor
					// SetDirty.
					_DataKey = "";
				}
					Data = value;
			}
		}

		[Browsable(false)]
		public string DataItem
		{
			get 
			{
				if (Data == null)
					return "None";
				return Data.Key;	
			}
		}
		
		[Browsable(false)]
		public string DataKey
		{
			get {	return _DataKey;}
			set {
				// The key is stored even when no matching item exists yet, so the LcdDataItem
				// getter can bind it later.
				_DataKey = value;
				IDataService data = (IDataService)ServiceManager.GetService(typeof(IDataService));
				if (data!=null)
				{
					LcdDataItem i = data.GetItem(value);
					if (i!=null)
					{
						SetData(i);
						SetDirty();
					}
				}
			}
		}

		#endregion

		[XmlIgnore]
		protected Bitmap _Canvas;

		[XmlIgnore]
		protected LcdDataItem Data;
		
		protected RunMode _RunMode = RunMode.Playlist;

		public AbstractWidget()
		{
			// The constructor calls the virtual preferredSize, so a subclass's override applies
			// before that subclass's own constructor runs; the default size is 64 by 32.
			rect = new Rectangle(new Point(0,0), preferredSize);
		}

		public virtual void Dispose()
		{
			_Canvas.Dispose();
		}	
	}
}
