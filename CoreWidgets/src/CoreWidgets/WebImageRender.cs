/*
 * Shows an image fetched over HTTP from url and fetches it again on a timer through the dispatch
 * service. _CurLevel numbers the current schedule, and a callback carrying a different level
 * returns without acting, so changing refresh abandons older pending callbacks. _queued allows
 * only one pending callback at a time.
 */
using System.Net;
using System.Drawing;
using LcdStudio.CoreInterfaces;
using System.Xml.Serialization;
using LcdStudio.Base;
using System.ComponentModel;

namespace CoreWidgets
{
	public class WebImageRender : ImageRender
	{
		string _url;
		int _refresh = 300000;

		bool _queued;

		int _CurLevel;

		public int refresh
		{
			get { return _refresh; }
            set
            {
                _refresh = value;
                _queued = false;
                // Loads now and schedules the next load under the new level; a refresh of 0 stops
                // further scheduling.
                LoadImageDispatch(_CurLevel = _CurLevel + 1);
            }
		}

		private void LoadImage()
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			WebResponse resp = req.GetResponse();
			Image i = Image.FromStream(resp.GetResponseStream());
			Picture = i;
            _queued = false;
		}

		private void LoadImageDispatch(object o)
		{
			if ((int)o == _CurLevel)
			{
				try
				{
					LoadImage();
				}
				catch
				{
					// The load threw before clearing the pending flag; this dispatch was the
					// pending one, so the flag is cleared and the next one is scheduled.
					_queued = false;
				}
				finally
				{
					if ((_refresh != 0) && (!_queued))
					{
						_queued = true;
						IDispatchService srv = (IDispatchService)ServiceManager.GetService(typeof(IDispatchService));
						srv.Add(new Dispatch(_refresh, new DispatchCallback(LoadImageDispatch), _CurLevel));
					}
				}
			}
		}

		[Browsable(false), XmlIgnore]
		public new Image Picture
		{
			get
			{
				return base.Picture;
			}

			set
			{
				// Setting the image also reprocesses it and marks the widget for redraw.
				Image = value;
				ProcessImage();
				SetDirty();
			}
		}

		public override bool AfterDrop()
		{
			return true;
		}

		public string url
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
				// Fetches at once on the calling thread, so a failed request throws out of the
				// setter.
				LoadImage();
			}
		}

        public WebImageRender()
		{
			IDispatchService srv = (IDispatchService)ServiceManager.GetService(typeof(IDispatchService));
			_CurLevel = 0;
			// The first scheduled load carries level 0, which matches _CurLevel until refresh is
			// changed.
			srv.Add(new Dispatch(_refresh, new DispatchCallback(LoadImageDispatch), _CurLevel));
		}
	}
}
