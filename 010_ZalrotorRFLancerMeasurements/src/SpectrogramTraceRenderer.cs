/*
 * Defines an event argument carrying a count of new lines, and a trace renderer that hooks each
 * assigned trace result so its change notifications request a redraw; the hook helper is disposed
 * with the renderer.
 */
using System;

using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.Measurements
{
    [System.Serializable]
    public class NewLinesEventArg : System.EventArgs
    {
        public int NumberNewLines;
        
        public NewLinesEventArg(int numLines)
        {
            NumberNewLines = numLines;
        }
    }

    public class SpectrogramTraceRenderer : TraceRenderer
    {
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        public SpectrogramTraceRenderer() { }

        protected override void DoDispose()
        {
            base.DoDispose();
            ((RemotableObject)helper).Dispose();
        }

        
        public override IWaveformResult TraceResult
        {
            get { return base.TraceResult; }
            set 
            {
                base.TraceResult = value;
                // The value must implement IDisposed2 or this cast throws;
                // OnTraceResultValueChanged is registered for it through the helper.
                helper.Add((IDisposed2)value, OnTraceResultValueChanged);
            }
        }

        private void OnTraceResultValueChanged(object sender, EventArgs e)
        {
            base.RequestRedraw();
        }
    }
}
