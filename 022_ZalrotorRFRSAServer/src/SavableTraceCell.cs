using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
  /// <summary>
  /// Base class for Trace result cells.  These link the results in the system database with the parameters that 
  /// control the size, settable limits, etc.
  /// </summary>
  public abstract class SavableTraceCell : ResultCellBase
  {
    private ISavableTraceParameters m_traceParameters;

    public SavableTraceCell(InstrumentStateDatabase db, string name, ISavableTraceParameters trace, ResultLimitInformation resultInfo)
      : base(db, name, resultInfo)
    {
      Init(trace, NotifyPriority.StatePriority);
    }

    /// <summary>
    /// Copies the restored trace file name to the source filename and marks
    /// the trace content as loaded from file
    /// </summary>
    /// <param name="archive">Determines if the restoration was from file</param>
    /// <param name="restoreWhat">Was the trace restored by itself</param>
    protected void UpdateRestoreParameters(CellArchive archive, SaveSubset restoreWhat)
    {
      if (m_traceParameters != null)
      {
        if ((restoreWhat & SaveSubset.traces) != 0)
        {
          // Update the trace filename if the restoration is from file.  This is what causes the 'From Trace File' notation to appear 
          // in the measurement name, and, in this case, the trace that we just restored cannot be edited.
          RSAXmlTextReader xmlReader = archive.Reader as RSAXmlTextReader;
          if (xmlReader != null)
          {
            // Only a reader that wraps a local file path yields a source filename; other URIs
            // leave the trace editable.
            Uri filename = new Uri(xmlReader.FileName);
            if (filename.IsFile)
            {
              m_traceParameters.SourceFilename.Value = filename.LocalPath;
              // Marking the content as a loaded trace makes ReadOnly return true from here on.
              m_traceParameters.TraceContent.Value = TraceDataSource.File;
            }
          }
        }
      }
    }

    /// <summary>
    /// A trace loaded from file, or one frozen in view, is read-only whatever the base flag holds;
    /// the setter changes only the base flag.
    /// </summary>
    public override bool ReadOnly
    {
      get
      {
        if (m_traceParameters != null)
        {
          if (m_traceParameters.TraceContent != null)
          {
            if ((m_traceParameters.TraceContent.Value == TraceDataSource.File) || (m_traceParameters.FreezeInView.Value == true))
              return true;
          }
        }
        return base.ReadOnly;
      }

      set { base.ReadOnly = value; }
    }

    #region Private methods
    private void Init(ISavableTraceParameters trace, NotifyPriority priority)
    {
      m_traceParameters = trace;
      if (m_traceParameters != null)
        SetDisplayAttributes(ShortName, m_traceParameters.ShortDescription);
    }
    #endregion
  }
}
