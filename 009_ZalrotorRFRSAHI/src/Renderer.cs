using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    ///  
    ///  Base class for a renderer.  Renderers have the job of drawing data.
    /// 
    /// </summary>
    public abstract class Renderer : IDisposable, ICloneable
    {
        public abstract void Draw(Graphics g, CoordinateTransform ct, Rectangle r);

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private List<IDisposable> disposables = new List<IDisposable>();

        public Renderer()
        {
            AddDisposable(helper);
            AddDisposable(colorHelper);

            // Without a Lancer system there is no ColorScheme parameter to watch, so the colours
            // are set once here and never refreshed.
            ILancerSystem lancerSystem = RSASystem.System as ILancerSystem;
            if (lancerSystem != null)
            {
                // Registered on colorHelper, which is already in the disposables list, so the
                // subscription ends when the renderer is disposed.
                colorHelper.Add(lancerSystem.GlobalHIParameters.ColorScheme, "ValueChanged", new EventHandler(ColorScheme_ValueChanged), true);
                colorHelper.Initialize();
            }
            else
                UpdateColors();
        }

        private EventHandler d;
        /// <summary>
        /// Indicates that the data this renderer uses has changed and that a redraw of the data should occur.
        /// </summary>
        public event EventHandler DataChanged
        {
            // Both accessors lock on the instance, so subscribers can be added or removed from
            // several threads.
            [MethodImpl(MethodImplOptions.Synchronized)] add { d += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { d -= value; }
        }
        /// <summary>
        /// Helper method for dervied class to indicate that the data has changed and that the renderer should be redrawn
        /// </summary>
        /// <remarks>
        /// For instance if new information comes in to a displayed text string, we need to make sure the text is re-rendered
        /// </remarks>
        protected void RequestRedraw()
        {
            // Derived classes call this to ask for a redraw; with no subscriber nothing happens.
            if (d != null)
                d(this, EventArgs.Empty);
        }

        /// <summary>
        /// Allows this object to register all the various events it might need to use
        /// </summary>
        protected IsdbNotifyHelper NotifyHelper { get { return helper; } }

        /// <summary>
        /// Helper method to allow us to add disposables and ensure that they are disposed from
        /// a central point
        /// </summary>
        protected void AddDisposable(IDisposable x) { disposables.Add(x); }

        /// <summary>
        /// Whether this has been disposed already or not.
        /// </summary>
        protected bool disposed = false;

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            // Order matters: helpers are disposed first so no notification arrives during
            // teardown, then derived graphics resources, then derived cleanup; the flag makes
            // further calls do nothing.
            if (!disposed)
            {
                // Let's iterate through our disposables, disposing them one by one.
                foreach (IDisposable disp in disposables)
                    disp.Dispose();

                // Clear out the list so something doesn't keep a reference to these
                disposables.Clear();

                // Let the derived classes cleanup any graphics resource they might have
                CleanupGraphicsResources();

                // Let the derived class do whatever it needs to
                DoDispose();
                
                // Now, mark ourselves as disposed so we don't do this multiple times
                disposed = true;
            }
        }

        /// <summary>
        /// Allow derived classes to cleanup all the graphics resources it is using.
        /// </summary>
        protected virtual void CleanupGraphicsResources() { }
        /// <summary>
        /// Allow derived classes to do whatever they need or want to.
        /// </summary>
        protected virtual void DoDispose() { }

        /// <summary>
        /// ICloneable implementation
        /// </summary>
        public virtual object Clone() { return null; }

        /// <summary>
        /// The control which uses this Renderer
        /// </summary>
        public virtual Control ParentControl 
        {
            get { return parent; }
            set { parent = value; } 
        } 
        private Control parent;

        /// <summary>
        /// The current PlotPalette, this is set based on ColorScheme.
        /// </summary>
        protected PlotPalette CurrentPalette
        {
            // Looked up on every access, so a palette taken from here should not be kept across a
            // scheme change.
            get { return PlotPaletteManager.GetPalette(ColorScheme); }
        }

        private ColorSchemeSelection ColorScheme
        {
            get
            {
                ILancerSystem lancerSystem = RSASystem.System as ILancerSystem;
                // Falls back to the Secondary scheme when no Lancer system is present.
                return (lancerSystem != null) ? lancerSystem.GlobalHIParameters.ColorScheme.Value : ColorSchemeSelection.Dark;
            }
        }

        /// <summary>
        /// Helper method to listen for the color scheme parameter to change
        /// </summary>
        private void ColorScheme_ValueChanged(object sender, EventArgs e)
        {
            // Graphics resources built for the old palette are released before UpdateColors, so
            // derived classes rebuild them with the new colours.
            CleanupGraphicsResources();
            UpdateColors();  
        }

        /// <summary>
        /// Called from the constructor when no Lancer system exists, so an override can run before
        /// the derived constructor has initialised its fields.
        /// </summary>
        protected virtual void UpdateColors()
        {
        }

        /// <summary>
        /// The Renderer Plane this renderer is intended to be rendered on.
        /// </summary>
        public abstract RenderingPlaneType RenderingPlane { get; }

        /// <summary>
        /// The field initializer runs before the constructor body, so colorHelper already exists
        /// when the constructor adds it to the disposables.
        /// </summary>
        IsdbNotifyHelper colorHelper = new IsdbNotifyHelper();

        /// <summary>
        /// Helper method to "safely" dispose of an object, updating the reference to "null" in the process
        /// </summary>
        protected void DisposeObject<T>(ref T t) where T : IDisposable
        {
            if (t != null)
            {
                t.Dispose();
                // Clears the caller's reference so a second call does not dispose the object
                // again.
                t = default(T);
            }
        }
    }
}
