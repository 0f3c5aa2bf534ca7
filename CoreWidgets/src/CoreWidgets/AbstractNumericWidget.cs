/*
 * Turns a data item's value into a fraction of the Min..Max range for numeric widgets to draw,
 * with an optional peak hold that decays over time. SetData admits an item only if AcceptsData
 * finds its value null, a bool or text that parses as a number, and it may take the item's own
 * limits. CalcValues, called by a subclass before drawing, reads the value, clamps and scales it
 * into _realvalue, then derives _normalizedValue from the stored peak and the time since that
 * peak.
 */
using System;
using LcdStudio.CoreInterfaces;
using System.Globalization;
using LcdStudio.Base;

namespace CoreWidgets
{
    public abstract class AbstractNumericWidget : AbstractWidget
    {
        private double _min = 0;
        private double _max = 2;
        /// <summary>
        /// Decay time setting used by CalcValues; 0 turns the peak hold off so _normalizedValue
        /// follows the value directly.
        /// </summary>
        protected double _FallOff = 1000;
        protected double _realvalue = 0;
        protected double _normalizedValue = 0;
        /// <summary>
        /// Fraction reached at the last peak; the falling level is measured down from it.
        /// </summary>
        protected double _peakValue = 0;

        /// <summary>
        /// DateTime ticks (100 ns units) at which _peakValue was last set.
        /// </summary>
        private long NormalizedPeakTick = DateTime.Now.Ticks;

        [System.ComponentModel.Category("Limits")]
        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                base.SetDirty();
            }
        }

        [System.ComponentModel.Category("Limits")]
        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                base.SetDirty();
            }
        }

        [System.ComponentModel.Category("Limits")]
        public double FallOff
        {
            get { return _FallOff; }
            set
            {
                _FallOff = value;
                base.SetDirty();
            }
        }

        private static bool IsNumeric(string inputValue)
        {
            NumberStyles style = NumberStyles.AllowLeadingSign |
                                 NumberStyles.AllowDecimalPoint |
                                 NumberStyles.AllowThousands |
                                 NumberStyles.AllowExponent;
            double output;
            return Double.TryParse(inputValue, style, CultureInfo.InvariantCulture, out output);
        }

        public override bool AcceptsData(LcdDataItem i)
        {
            if (i.Value == null)
                return true;
            if (i.Value.GetType() == typeof(bool))
                return true;

            // Any other type is judged by its text, so values such as "1.5e3" or "-2,000" are
            // accepted.
            return IsNumeric(i.Value.ToString());
        }
        
        
        public void CalcValues()
        {
            try
            {
                if (LcdDataItem != null)
                    _realvalue = (double)Data.Value;
                else
                    _realvalue = 0;
            
            }
            catch
            {
                // Fallback for values that are not boxed doubles: a bool becomes 1 or 0, otherwise
                // the text is parsed with the invariant culture, as AcceptsData checked it;
                // anything else falls back to Min.
                try
                {
                    if (LcdDataItem.Value.GetType() == typeof(bool))
                        _realvalue = (bool)LcdDataItem.Value ? 1 : 0;
                    else
                        _realvalue = double.Parse(Data.Value.ToString(), CultureInfo.InvariantCulture);
                }
                catch
                {
                    _realvalue = _min;
                }
            }


            if (_realvalue < _min)
                _realvalue = _min;

            if (_realvalue > _max)
                _realvalue = _max;

            // Shift, then scale to 0..1: with Min 0 and Max 2, a value of 1.5 becomes 0.75.
            _realvalue -= _min;

            // When Max equals Min the value stays 0 rather than dividing by zero.
            if (_max != _min)
                _realvalue /= (_max - _min);


            if (_FallOff != 0)
            {
                long delta= DateTime.Now.Ticks - NormalizedPeakTick;
                // The drop grows linearly with elapsed ticks: with Min 0, Max 2 and FallOff 1000,
                // one second (10,000,000 ticks) gives 1e7 * 2 / 1e9 = 0.02.
                double decay = delta * (_max - _min) / (_FallOff * 1000000);
                _normalizedValue = _peakValue - decay;

                if (_normalizedValue < 0)
                    _normalizedValue = 0;

                // A value above the falling level becomes the new peak and restarts the decay
                // clock.
                if (_realvalue > _normalizedValue)
                {
                    _peakValue = _realvalue;
                    _normalizedValue = _realvalue;
                    NormalizedPeakTick = DateTime.Now.Ticks;
                }

            }
            else
                _normalizedValue = _realvalue;
        }

        public override bool SetData(LcdDataItem i)
        {
            if (i != null)
            {
                if (AcceptsData(i))
                {
                    base.SetData(i);
                    // The item's limits replace Min and Max without going through their setters,
                    // and both current values start at the item's min until the next CalcValues.
                    if (i.HasMinMax)
                    {
                        _max = i.max;
                        _min = i.min; 
                        _realvalue = i.min;
                        _normalizedValue = i.min;
                        base.SetDirty();
                    }
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
