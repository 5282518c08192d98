/*
 * Draws a borderless or single-outlined label whose text is positioned by the horizontal part of
 * an alignment setting and always centred vertically. Font name, size and style are kept as
 * separate fields and turned into a font at each paint. The labelClick and labelPaint events store
 * their handlers in private delegates, which OnClick and OnPaint call before the base class raises
 * Click and Paint.
 */
namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class ActionLabel : Control
    {
        /// <summary>
        /// Handlers are stored in OnLabelClick and run before any Click handler, because OnClick
        /// calls them ahead of base.OnClick.
        /// </summary>
        public event EventHandler labelClick
        {
            add { this.OnLabelClick += value; }
            remove { this.OnLabelClick -= value; }
        }

        /// <summary>
        /// Handlers run after the border and text are drawn, so they paint on top of them, and
        /// before any Paint handler.
        /// </summary>
        public event PaintEventHandler labelPaint
        {
            add { this.OnLabelPaint += value; }
            remove { this.OnLabelPaint -= value; }
        }

        private ContentAlignment m_textAlignment = ContentAlignment.TopLeft;
        /// <summary>
        /// Left at its default of BorderStyle.None, so no outline is drawn until this is set.
        /// </summary>
        private BorderStyle m_borderStyle;
        private string      m_fontName = "Tahoma";
        private int         m_fontSize = 10;
        /// <summary>
        /// Defaults to FontStyle.Regular, the zero value.
        /// </summary>
        private FontStyle   m_fontStyle;
        private EventHandler OnLabelClick;
        private PaintEventHandler OnLabelPaint;

        public ActionLabel() { }

        public BorderStyle BorderStyle
        {
            get { return this.m_borderStyle; }
            set { this.m_borderStyle = value; }
        }

        public string FontName
        {
            get { return this.m_fontName; }
            set { this.m_fontName = value; }
        }

        public int FontSize
        {
            get { return this.m_fontSize; }
            set { this.m_fontSize = value; }
        }

        public FontStyle FontStyle
        {
            get { return this.m_fontStyle; }
            set { this.m_fontStyle = value; }
        }

        public ContentAlignment TextAlignment
        {
            get { return this.m_textAlignment; }
            set { this.m_textAlignment = value; }
        }

        // OnPaint
        // Handles the Paint event of this custom control.
        // Uses DrawRectangle and DrawString to paint the border and the text with custom colors and font on the label.

        protected override void OnPaint( PaintEventArgs pe )
        {
            Graphics g = pe.Graphics;

            Pen p = new Pen( System.Drawing.Color.Black );
            SolidBrush b = new SolidBrush( this.ForeColor );
            // Pen, brush and font are created on every paint from the current field values and
            // disposed once drawing ends.
            Font f = new Font( this.m_fontName, this.m_fontSize, this.m_fontStyle );

            SizeF sizeText = new SizeF();

            if ( this.BorderStyle == BorderStyle.FixedSingle )
            {
                g.DrawRectangle( p, 0, 0, Width - 1, Height - 1 );
            }
            else if ( this.BorderStyle == BorderStyle.Fixed3D )
            {
                g.DrawRectangle( p, this.ClientRectangle );
            }

            // Text returns Label, so this measures the same string that DrawString draws.
            sizeText = g.MeasureString( this.Text, f );

            switch ( this.m_textAlignment )
            {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    // Each ContentAlignment value is drawn by its horizontal part. All of them
                    // centre the text vertically: Height 30 with a 16-pixel text height gives y = 7.
                    g.DrawString( this.Label, f, b, ( Width - sizeText.Width ) / 2, ( Height - sizeText.Height ) / 2 );
                    break;

                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    // Left-aligned text starts 2 pixels in from the edge.
                    g.DrawString( this.Label, f, b, 2, ( Height - sizeText.Height ) / 2 );
                    break;

                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    // Right alignment leaves a 2-pixel margin: Width 100 with text width 40 gives
                    // x = 58.
                    g.DrawString( this.Label, f, b, Width - sizeText.Width - 2, ( Height - sizeText.Height ) / 2 );
                    break;
            }

            p.Dispose();
            b.Dispose();
            f.Dispose();

            // Skipped when no labelPaint handler is attached.
            if ( this.OnLabelPaint != null )
            {
                OnLabelPaint( this, pe );
            }

            base.OnPaint( pe );
        }

        /// <summary>
        /// Gets or sets the label
        /// </summary>
        public override string Text
        {
            get
            {
                return this.Label;
            }
            set
            {
                this.Label = value;
                // Repaints at once, which setting Label directly does not do.
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the label
        /// </summary>
        public string Label { get; set; }

        protected override void OnClick( EventArgs e )
        {
            // Skipped when no labelClick handler is attached.
            if ( this.OnLabelClick != null )
            {
                OnLabelClick( this, e );
            }

            base.OnClick( e );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout( false );
        }

    }
}
