using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Internal extension of <see cref="IWaveform"/> with internal units, persistence and cloning.
    /// </summary>
    public interface IWaveformInternal : IWaveform
    {
        /// <summary>
        /// Units in which y is stored internally.
        /// </summary>
        UnitsType YUnitsInternal { get; set; }

        /// <summary>
        /// Sets the internal y units and the converter used to produce the public units.
        /// </summary>
        void InitializeDynamicYUnits(IUnitsConverter converter, UnitsType internalUnits);

        /// <summary>
        /// Units in which x is stored internally.
        /// </summary>
        UnitsType XUnitsInternal { get; set; }

        /// <summary>
        /// Sets the internal x units and the converter used to produce the public units.
        /// </summary>
        void InitializeDynamicXUnits(IUnitsConverter converter, UnitsType internalUnits);

        /// <summary>
        /// Copies from the source while keeping the internal units.
        /// </summary>
        void CopyFromInternal(IWaveform source);

        /// <summary>
        /// Writes the waveform as XML.
        /// </summary>
        void Save(XmlWriter writer);

        /// <summary>
        /// Reads back what Save wrote; returns false on failure.
        /// </summary>
        bool Restore(XmlReader reader);

        /// <summary>
        /// Returns a clone that keeps the internal form.
        /// </summary>
        IWaveformInternal CloneInternal();
    }
}
