using System;
using System.Drawing;
using LcdStudio.Base;
using LcdStudio.CoreInterfaces;
using System.Collections;

namespace CoreWidgets
{
    /// <summary>
    /// Used to plot a Graph of a history of stats.
    /// </summary>
    public class HistoricDataPlotter : AbstractWidget
    {
        /// <summary>
        /// These name the canvas transform applied after plotting.
        /// </summary>
        public enum FlipDirection
        {
            None,
            X,
            Y,
            XY
        }
        public enum Mode
        {
            Manual_Bars,
            Bars,
            Lines,
            LinesPlus
        }
        /// <summary>
        /// Keeps a fixed-length history of samples, shifted left once per MeasureInteval by the
        /// dispatch service, and draws it as bars or lines.
        /// </summary>
        IDispatchService dis;
        private ArrayList DataList = new ArrayList();
        private int _MeasureInteval;
        private Mode _DrawMode = Mode.Bars;
        private bool _DrawAxis = true;

        private FlipDirection _Flip;
        private int _BarWidth = 4;
        private int _BarSpace = 1;

        private double _max;
        private double _min;
        private bool _AutoScaleMin;
        private bool _AutoScaleMax;

        private Object DataLock = new Object();

        /// <summary>
        /// Standard Constructor for the HistoricDataPlotter
        /// </summary>
        public HistoricDataPlotter()
        {
            DataList = new ArrayList();
            // The history starts as 20 zeros, so the graph is full-width before any data arrives.
            for (int i = 0; i < 20; i++)
            {
                double x = 0;
                DataList.Add(x);
            }
            _max = 100;
            _min = 0;
            dis = (IDispatchService)ServiceManager.GetService(typeof(IDispatchService));
            _MeasureInteval = 1000;
            // This schedules one sampling tick. Each tick schedules the next, so sampling repeats
            // until the loop id changes.
            dis.Add(new Dispatch(_MeasureInteval, new DispatchCallback(DispatchAdder),_CurrentResetLoop));
        }
        
        /// <summary>
        /// Gets or sets the flip property.
        /// </summary>
        public FlipDirection Flip
        {
            set { _Flip = value;  }
            get { return _Flip;   }
        }
        
        /// <summary>
        /// Gets or sets the width of the bars.
        /// </summary>
        public int BarWidth
        {
            set { _BarWidth = value; }
            get { return _BarWidth; }
        }
        
        /// <summary>
        /// Gets or sets the space between the bars.
        /// </summary>
        public int BarSpace
        {
            set { _BarSpace = value; }
            get { return _BarSpace; }
        }

        /// <summary>
        /// Gets or sets the autoscale Max mode.
        /// </summary>
        public bool AutoScaleMax
        {

            get { return _AutoScaleMax; }
            set 
            {
                _AutoScaleMax = value;

                // Turning autoscale off puts the bound back to the data item's own limit, if it
                // has one.
                if (!_AutoScaleMax)
                    if (Data != null)
                        if (Data.HasMinMax)
                            _max = Data.max;
            }
        }
        
        /// <summary>
        /// Gets or sets the autoscale Min mode.
        /// </summary>
        public bool AutoScaleMin
        {

            get { return _AutoScaleMin; }
            set
            {
                _AutoScaleMin = value;

                if (!_AutoScaleMin)
                    if (Data != null)
                        if(Data.HasMinMax)
                            _min = Data.min;
            }
        }
        
        /// <summary>
        /// Gets or sets if axis should be drawn.
        /// </summary>
        public bool DrawAxis
        {
            get { return _DrawAxis; }
            set { _DrawAxis = value; SetDirty(); }
        }

        /// <summary>
        /// Gets or sets the drawing mode.
        /// </summary>
        public Mode DrawMode
        {
            get { return _DrawMode; }
            set { _DrawMode = value; SetDirty(); }
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public double Max
        {
            get { return _max; }
            set { _max = value; SetDirty(); }
        }

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        public double Min
        {
            get { return _min; }
            set { _min = value; SetDirty(); }
        }

        /// <summary>
        /// Reads the bound value as a double. If a direct unbox fails it parses the text with the
        /// invariant culture, and if that fails too it falls back to Min.
        /// </summary>
        private double _realvalue
        {
            get
            {
                try
                {
                    if (Data != null)
                        return (double)Data.Value;
                    else
                        return 0;
                }
                catch
                {
                    try
                    {
                        return double.Parse(Data.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        return _min;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        public int MeasureInteval
        {
            get
            {
                return _MeasureInteval;
            }
            set
            {
                _MeasureInteval = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Gets or sets the amount of points to measure.
        /// </summary>
        public int MeasuringPoints
        {
            get
            {
                return DataList.Count;
            }
            // Resizing keeps the newest samples at the end and pads the front with zeros. For
            // example, going from 20 to 10 points keeps the old indices 10..19. Values of zero or
            // less throw.
            set
            {
                lock (DataLock)
                {
                    if (value > 0)
                    {
                        ArrayList a = new ArrayList();
                        int dx = value - DataList.Count;
                        for (int i = 0; i < value; i++)
                        {
                            double x = 0;
                            int pos = i - dx;
                            if (pos >= 0)
                                x = (double)DataList[pos];
                            a.Add(x);
                        }
                        DataList.Clear();
                        DataList = a;
                        SetDirty();
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
            }
        }

        /// <summary>
        /// A callback whose loop id is stale returns without sampling or rescheduling, which ends
        /// that older chain.
        /// </summary>
        private void DispatchAdder(Object o)
        {
            int dispatchid = (int)o;
            if (dispatchid != _CurrentResetLoop)
                return;

            lock (DataLock)
            {
                // Shifting left drops the oldest sample. With no data bound, the last slot keeps
                // its previous value.
                for (int i = 1; i < DataList.Count; i++)
                {
                    DataList[i - 1] = DataList[i];
                }
                if (Data != null)
                    DataList[DataList.Count - 1] = _realvalue;

                dis.Add(new Dispatch(_MeasureInteval, new DispatchCallback(DispatchAdder),_CurrentResetLoop));
                
            }
        }

        int _CurrentResetLoop = 0;
        /// <summary>
        /// Bumping the loop id cuts off the running chain, and the direct call starts a new one at
        /// once.
        /// </summary>
        public override void Reset()
        {
            _CurrentResetLoop++;
            DispatchAdder(_CurrentResetLoop);
        }
        
        /// <summary>
        /// Plots the graph.
        /// </summary>
        public override void Render()
        {
            if (Height == 0) return;
            // In manual bar mode the point count follows the canvas. For example, a width of 100
            // with bars 4 wide and 1 apart gives 20 points; a canvas narrower than one bar keeps
            // the count it has.
            if (_DrawMode == Mode.Manual_Bars)
            {
                int _Maxpoints = ((_BarSpace + _BarWidth));
                _Maxpoints = (rect.Width) / _Maxpoints;
                if (_Maxpoints > 0 && _Maxpoints != MeasuringPoints)
                    MeasuringPoints = _Maxpoints;
            }

            Graphics g = Graphics.FromImage(_Canvas);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            g.Clear(CoreSettings.ColorOff);
            Pen p = new Pen(CoreSettings.ColorOn);
            if (_DrawAxis)
            {
                g.DrawLine(p, 0, 0, 0, Height);
                g.DrawLine(p, 0, Height - 1, Width - 1, Height - 1);
            }

            SolidBrush s = new SolidBrush(CoreSettings.ColorOn);
            double _BarSize = 0;
            switch (_DrawMode)
            {
                case Mode.Manual_Bars:
                    _BarSize = (_BarSpace + _BarWidth);
                    break;
                case Mode.Bars:
                    _BarSize = (double)Width / (double)DataList.Count;
                    break;
                case Mode.Lines:
                case Mode.LinesPlus:
                    // Line modes spread the points over Count-1 gaps so the last point lands on
                    // the right edge.
                    _BarSize = Width/ ((double)DataList.Count-1) ;
                    break;
            }
            double newmax = double.MinValue;
            double newmin = double.MaxValue;
            lock (DataLock)
            {
                if ((_AutoScaleMax) || (_AutoScaleMin))
                {
                    for (int i = 0; i < DataList.Count; i++)
                    {
                        double value = (double)DataList[i];
                        if (value > newmax)
                            newmax = value;
                        if (value < newmin)
                            newmin = value;
                    }
                }
                if (_AutoScaleMax)
                    Max = newmax;
                if (_AutoScaleMin)
                    Min = newmin;
                // Equal bounds would divide by zero, so Max is nudged up by one.
                if (Max == Min)
                    Max = Max + 1;

                double multiply = ((double)Height) / (Max - Min);

                int prev_x = 0;
                int prev_y = 0;

                for (int i = 0; i < DataList.Count; i++)
                {
                    double _height = (double)DataList[i];
                    _height = _height - Min;
                    _height *= multiply;

                    int _pos_x1 = (int)(i * _BarSize);
                    int _pos_x2 = (int)((i + 1) * _BarSize);
                    int _pos_y1 =  Height;
                    int _pos_y2 = (int)(Height - _height);

                    // The first line segment starts at the bottom-left, at x1 and the full height.
                    if (i == 0)
                    {
                        prev_x = _pos_x1;
                        prev_y = _pos_y1;
                    }


                    switch (_DrawMode)
                    {
                        case Mode.Manual_Bars:
                            g.FillRectangle(s, _pos_x1, _pos_y2, _BarWidth, _pos_y1 - _pos_y2);
                            break;
                        case Mode.Bars:
                            g.FillRectangle(s, _pos_x1, _pos_y2, _pos_x2 - _pos_x1, _pos_y1 - _pos_y2);
                            break;
                        case Mode.LinesPlus:
                        case Mode.Lines:
                            if (_DrawMode == Mode.LinesPlus)
                                g.DrawLine(p, _pos_x1, Height, _pos_x1, _pos_y2);
                            g.DrawLine(p, prev_x, prev_y, _pos_x1, _pos_y2);
                            break;
                    }
                    prev_x = _pos_x1;
                    prev_y = _pos_y2;
                }
                if (_DrawMode == Mode.LinesPlus)
                {
                    g.DrawLine(p, Width - 1, Height - 1, Width - 1, prev_y);
                }
            }

            switch (_Flip)
            {
                case FlipDirection.X:
                    _Canvas.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                    break;
                case FlipDirection.Y:
                    // Rotating 180 degrees and flipping X amounts to a vertical flip.
                    _Canvas.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
                    break;
                case FlipDirection.XY:
                    _Canvas.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                    break;
                case FlipDirection.None:
                    break;
            }

            p.Dispose();
            s.Dispose();
            g.Dispose();
        }


        /// <summary>
        /// Parsing uses invariant culture, so the decimal point is '.' whatever the system locale.
        /// </summary>
        static bool IsNumeric(string inputValue)
        {
            System.Globalization.NumberStyles style;
            System.Globalization.CultureInfo culture;
            double dNum;

            style = System.Globalization.NumberStyles.AllowLeadingSign |
                System.Globalization.NumberStyles.AllowDecimalPoint |
                System.Globalization.NumberStyles.AllowThousands |
                System.Globalization.NumberStyles.AllowExponent;
            culture = System.Globalization.CultureInfo.InvariantCulture;

            return Double.TryParse(inputValue, style, culture, out dNum);
        }


        /// <summary>
        /// Used to check if data is accepted by this class.
        /// </summary>
        /// <param name="i">the Datastructure</param>
        /// <returns>True if accepted.</returns>
        public override bool AcceptsData(LcdDataItem i)
        {
            if (i.Value != null)
            {
                return IsNumeric(i.Value.ToString());
            }
            return false;
        }
        
        /// <summary>
        /// Sets the structure as the data used by this class.
        /// </summary>
        /// <param name="i">A datastructure.</param>
        /// <returns>True if accepted and the data has been set, false if the data is not accepted.</returns>
        public override bool SetData(LcdDataItem i)
        {
            if (AcceptsData(i))
            {
                base.SetData(i);
                // The data item's own limits replace Min and Max when it provides them.
                if (i.HasMinMax)
                {
                    _max = i.max;
                    _min = i.min;
                }
                SetDirty();
                return true;
            }
            return false;
        }
    }

}
