using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    #region Marker Trace X Units

    /// <summary>
    /// Marker Trace X Units contains the information on the domain units that the
    /// marker will use to interact with the user.
    /// DB cell version is implemented in ResultCells.cs to reside in ISDB.
    /// </summary>
    public class MarkerTraceXUnits : IMarkerTraceXUnits
    {
        #region IMarkerTraceXUnits Members

        public IXDomainDescription Info
        {
            get { return m_domain; }
        }

        public UnitsType Units
        {
            get { return m_units; }
        }

        public void SetUnits(UnitsType units)
        {
            m_units = units;
        }

        #endregion

        #region Constructor
        public MarkerTraceXUnits(IXDomainDescription domain)
        {
            m_domain = domain;
            // New instances start in the result's own units until SetUnits is called.
            m_units = UnitsType.None;
        }
        #endregion

        #region Private Members
        private IXDomainDescription m_domain;
        private UnitsType m_units;
        #endregion
    }
    #endregion
}
