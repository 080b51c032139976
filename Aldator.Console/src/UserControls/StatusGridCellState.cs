/*
 * Describes how one cell status looks: background color, an optional single-character symbol with
 * its color, font and offset, a status label, and whether the legend lists it. The grid and the
 * legend paint with the Brush of the two pens, which are created on first read and cached.
 * Changing a color clears the matching cached pen, so the next read builds a new one. Setters and
 * the full constructor reject a null font or label, and a symbol that is null or longer than one
 * character.
 */
using System;
using System.Drawing;

namespace Aldator.Console.UserControls
{
    /// <summary>
    /// Summary description for StatusGridCellState.
    /// </summary>
    [Serializable]
    public class StatusGridCellState
    {
        private System.Drawing.Color _backgroundColor = System.Drawing.Color.PapayaWhip;
        private string _symbol = System.String.Empty;
        private Color _symbolColor = System.Drawing.Color.Transparent;
        /// <summary>
        /// Offset of the symbol from a cell's top-left corner; it is (0, 0) unless set.
        /// </summary>
        private Point _symbolPosition;
        private System.Drawing.Font _symbolFont =  new System.Drawing.Font("Arial", 10, FontStyle.Regular);
        private string _statusString = System.String.Empty;
        /// <summary>
        /// Cached pens, null until first read or after their color changes.
        /// </summary>
        private Pen _backgroundPen;
        private Pen _symbolPen;
        private bool _visibleInLegend = false;
  
        /// <summary>
        /// Leaves every default in place, including the PapayaWhip background, an empty symbol and
        /// a 10 point Arial font.
        /// </summary>
        public StatusGridCellState()
        {

        }
 
        public StatusGridCellState(System.Drawing.Color bgColor, string symbol, System.Drawing.Color symbolColor, 
            Point symbolPosition, System.Drawing.Font symbolFont, string statusString, bool visibleInLegend)
        {
            // An empty string is allowed and draws no visible symbol.
            if(null == symbol || symbol.Length > 1)
            {
                throw new ArgumentException("symbol must be 0 or 1 characters");
            }

            if(null == symbolFont)
            {
                throw new ArgumentNullException("font");
            }

            if(null == statusString)
            {
                throw new ArgumentNullException("statusString");
            }

            _backgroundColor = bgColor;
            _symbol = symbol;
            _symbolColor = symbolColor;
            _symbolPosition = symbolPosition;
            _symbolFont = symbolFont;
            _statusString = statusString;
            _visibleInLegend = visibleInLegend;
        }

        public System.Drawing.Color BackgroundColor
        {
            get { return _backgroundColor; }
            // Clearing the pen is what makes the new color appear; without it the old cached pen
            // would keep painting.
            set { _backgroundColor = value; _backgroundPen = null; }
        }

        public string Symbol
        {
            get { return _symbol; }
            set 
            {
                if(null == value || value.Length > 1)
                {
                    throw new ArgumentException("Symbol must be 0 or 1 characters");
                }
                _symbol = value; 
            }
        }

        public Color SymbolColor
        {
            get { return _symbolColor; }
            set { _symbolColor = value; _symbolPen = null; }
        }

        public Point SymbolPosition
        {
            get { return _symbolPosition; }
            set { _symbolPosition = value; }
        }

        public System.Drawing.Font SymbolFont
        {
            get { return _symbolFont; }
            set 
            {
                if(null == value)
                {
                    throw new ArgumentNullException("SymbolFont");
                }
                _symbolFont = value; 
            }
        }
        
        public string StatusString
        {
            get { return _statusString; }
            set 
            {
                if(null == value)
                {
                    throw new ArgumentNullException("StatusString");
                }
                _statusString = value; 
            }
        }

        /// <summary>
        /// One pen is made per color and reused by every paint of every cell in this state.
        /// </summary>
        public Pen BackgroundPen
        {
            get 
            {
                if(null == _backgroundPen)
                {
                    _backgroundPen = new Pen(_backgroundColor);
                }
                return _backgroundPen; 
            }
        }

        public Pen SymbolPen
        {
            get 
            {
                if(null == _symbolPen)
                {
                    _symbolPen = new Pen(_symbolColor);
                }
                return _symbolPen; 
            }
        }

        public bool VisibleInLegend
        {
            get{ return _visibleInLegend; }
            set{ _visibleInLegend = value; }
        }
    }
}
