namespace Zalrotor.RF.Lancer.Measurements
{
    using System;
    using System.Drawing;
    using Zalrotor.RF.RSA.HI;
    using Zalrotor.RF.RSA.Shared;

    /// <summary>
    /// Draws separators for spectrogram records
    /// </summary>
    public class SpectrogramRecordSeparators : Subplot
    {
        #region Private Member Variables

        /// <summary>
        /// Renderer instance member
        /// </summary>
        private SpectrogramRecordSeparatorsRenderer renderer = new SpectrogramRecordSeparatorsRenderer();

        #endregion // Private Member Variables

        /// <summary>
        /// Initializes a new instance of the SpectrogramRecordSeparators class.
        /// </summary>
        public SpectrogramRecordSeparators()
        {
            this.AddRenderer(renderer);
        }

        /// <summary>
        /// Sets the spectrogram result for the renderer
        /// </summary>
        public ISpectrogramResult Result { set { this.renderer.Result = value; } }
        /// <summary>
        /// Sets the mapping for the renderer
        /// </summary>
        public IMapSpectrogramLine LineMapping { set { this.renderer.LineMapping = value; } }

        /// <summary>
        /// This renderer draws the separators
        /// </summary>
        internal class SpectrogramRecordSeparatorsRenderer : Renderer
        {
            #region Private Data Members

            /// <summary>
            /// Holds spectrogram results
            /// </summary>
            private ISpectrogramResult result;

            /// <summary>
            /// Holds spectrogram line mapper
            /// </summary>
            private IMapSpectrogramLine mapping;

            #endregion // Private Data Members

            /// <inheritdoc/>
            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Nothing is drawn until both Result and LineMapping have been set, and they may
                // be set in either order.
                if (this.result == null || this.mapping == null)
                {
                    return;
                }

                bool displayAll = true;

                // The lines are read inside one database transaction so that the range, record id
                // and line data are read together.
                using (ITransaction transaction = RSASystem.System.ISDB.BeginTransaction())
                {
                    long first = this.result.RangeOfLines.First;
                    long last = this.result.RangeOfLines.Last;
                    // Lines in this record set get a blue marker unless the line spans more than
                    // one record.
                    int lastRecord = this.result.CurrentRecordSetId;

                    // With one line or fewer per record, record boundaries are not drawn and the
                    // plot is covered with a dark fill after the loop.
                    displayAll = this.result.NumberOfLinesPerRecord > 1;
                    for (long line = first; line <= last; line++)
                    {
                        // Lines in the range can be missing, in which case they are skipped.
                        SpectrogramLine specLine = this.result.GetLine(line);

                        if (specLine != null)
                        {
                            // Black marks the first valid line of each record.
                            if (displayAll && specLine.Valid && specLine.FirstInRecord)
                            {
                                int center = this.mapping.MapSpectrogramLineToDisplayLine(line);
                                g.DrawLine(Pens.Black, r.Left, center, r.Left + r.Width, center);
                            }

                            if (specLine.RecordSetId == lastRecord && !specLine.MultipleRecords)
                            {
                                int center = this.mapping.MapSpectrogramLineToDisplayLine(line);
                                g.DrawLine(Pens.Blue, r.Left, center, r.Left + r.Width, center);
                            }
                        }
                    }
                }

                // The fill comes after the line drawing, so it covers any blue markers drawn in
                // the loop.
                if (!displayAll)
                {
                    g.FillRectangle(SystemBrushes.ControlDark, r);
                }
            }

            /// <inheritdoc/>
            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.SubplotDecorations; }
            }

            /// <summary>
            /// Sets spectrogram result for the renderer
            /// </summary>
            public ISpectrogramResult Result
            {
                set
                {
                    this.result = value;
                    // Value changes and range changes both trigger a redraw; the final flag
                    // differs between the two subscriptions.
                    this.NotifyHelper.Add(result, "ValueChanged", result_ValueChanged, false);
                    this.NotifyHelper.Add(result, "RangeOfLinesChanged", result_RangeOfLinesChanged, true);
                    // The subscriptions are re-initialized each time a result is assigned.
                    this.NotifyHelper.Initialize();
                }
            }

            /// <summary>
            /// Event handler when the values in the spectrogram results change
            /// </summary>
            /// <param name="sender">object sending event</param>
            /// <param name="e">event arguments</param>
            private void result_ValueChanged(object sender, EventArgs e)
            {
                this.RequestRedraw();
            }

            /// <summary>
            /// Event handler when the range of lines for the spectrogram result changes
            /// </summary>
            /// <param name="sender">object sending event</param>
            /// <param name="e">event arguments</param>
            private void result_RangeOfLinesChanged(object sender, EventArgs e)
            {
                this.RequestRedraw();
            }

            /// <summary>
            /// Sets the mapping for spectrogram lines to display lines
            /// </summary>
            public IMapSpectrogramLine LineMapping
            {
                set
                {
                    // Setting the mapping does not request a redraw, so a new mapping is used only
                    // at the next draw.
                    this.mapping = value;
                }
            }
        }
    }
}
