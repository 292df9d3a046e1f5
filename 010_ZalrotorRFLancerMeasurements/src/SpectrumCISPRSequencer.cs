/*
 * Drives CISPR sequencing, taking segment count, analysis length, piece count and T2 from
 * delegates. An acquisition sequencer is built from the delegates and has no implementation
 * sequencer. A processed-trace sequencer is built from an acquisition sequencer: it copies its
 * delegates and listens for its resets. During fast-frame use the processed sequencer passes the
 * actual number of frames back to the acquisition sequencer. The acquisition sequencer restores
 * the count to Int32.MaxValue on Reset and at each new tuning. Dispose removes the reset
 * subscription.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
  /// <summary>
  /// Extends the base CISPRSequencer to supply Spectrum-specific implementations of the properties T1, etc.
  /// </summary>
  public class SpectrumCISPRSequencer : CISPRSequencer, IDisposable
  {
    public delegate int GetNumberSegments();
    public delegate int GetNumberCISPRPieces();
    public delegate double GetAnalysisLength();
    public delegate double GetT2();
    private delegate void SetFastFrameControlDelegate(IFastFrame fastFrame);
    GetNumberSegments m_getNumSegments;
    GetAnalysisLength m_getAnalysisLength;
    GetNumberCISPRPieces m_getNumCISPRPieces;
    GetT2 m_getT2;

    int m_actualFastFrames = int.MaxValue;
    
    SpectrumCISPRSequencer m_implementationSequencer; //for the processed traces, this is the acquisition sequencer.  Fast Frame GULPED on the aquisition sequencer

    public SpectrumCISPRSequencer(GetNumberSegments getNumSegmentsDelegate, GetAnalysisLength getAnalysisLengthDelegate, GetNumberCISPRPieces getNumCISPRPiecesDelegate, GetT2 getT2Delegate)
    {
      Initialize(getNumSegmentsDelegate, getAnalysisLengthDelegate, getNumCISPRPiecesDelegate, getT2Delegate, null);
      // Only the acquisition constructor sets this; Int32.MaxValue means the actual frame count is
      // not yet known.
      ActualNumberCISPRDataSets = Int32.MaxValue;
    }

    public SpectrumCISPRSequencer(SpectrumCISPRSequencer implementationSequencer)
    {
      // Sharing the delegates makes both sequencers report the same counts and times.
      Initialize(implementationSequencer.m_getNumSegments, implementationSequencer.m_getAnalysisLength, implementationSequencer.m_getNumCISPRPieces, implementationSequencer.m_getT2, implementationSequencer);
    }

    public bool IsStartOfFirstSegment
    {
      get { return IsFirstTuning; }
    }

    private void SetActualCISPRFastFrames(int fastFrames)
    {
      m_actualFastFrames = fastFrames;
      ActualNumberCISPRDataSets = fastFrames;
      // Example: with index 4 and an actual count of 3, the index is past the last data set and is
      // cleared.
      if( ActualNumberCISPRDataSets <= CISPRDataSetIndex)
      {
        ClearCISPRDataSetIndex();
      }
    }

    public override void Reset()
    {
      base.Reset();
      // A processed sequencer keeps no actual frame count of its own, so only the acquisition
      // sequencer resets it here.
      if (m_implementationSequencer == null)
      {
        ResetActualCISPRFastFrames();
      }
    }

    public override int GetActualCisprPieces(IRecord record, IRFInputDataSettings dataSettings, int analysisOffset)
    {
      int actualFastFrame = base.GetActualCisprPieces(record, dataSettings, analysisOffset);
      // The processed sequencer pushes the frame count it found up to the acquisition sequencer.
      if ((m_implementationSequencer != null) && UsingFastFrame)
      {
        m_implementationSequencer.SetActualCISPRFastFrames(actualFastFrame);
      }
      return actualFastFrame;
    }

    public override void NextData(IRecord record, out bool beginNewTuningSet, out bool beginFirstTuningSet, out bool newTuning, out bool done)
    {
      // A processed sequencer always processes fast-frame data; an acquisition sequencer does so
      // only when UsingFastFrame is set.
      bool processFastFrameData = (m_implementationSequencer != null) || UsingFastFrame;
      base.NextData(record, processFastFrameData, out beginNewTuningSet, out beginFirstTuningSet, out newTuning, out done);

      if (m_implementationSequencer == null)
      {
        // Each new tuning drops the previous actual count, so it does not cap the next one.
        if ((newTuning) && UsingFastFrame)
        {
          ResetActualCISPRFastFrames();
        }
      }
    }

    #region Implementation of IDispose
    public void Dispose()
    {
      if (m_implementationSequencer != null)
      {
        // Undoes the subscription made in Initialize.
        m_implementationSequencer.ResetOccurred -= Reset;
      }
    }
    #endregion

    public override int NumberCISPRDatasets
    {
      get
      {
        // With no delegate, one data set is reported; the tuning count likewise falls back to 1,
        // and T1 and T2 fall back to 0.
        int numberDatasets = 1;
        if (m_getNumCISPRPieces != null)
        {
          numberDatasets = m_getNumCISPRPieces();
        }
        return numberDatasets;
      }
    }

    public override int NumberTuningSets
    {
      get
      {
        // Always a single tuning set.
        return 1;
      }
    }

    public override int NumberTuningsInTuningSet
    {
      get
      {
        int tuningsInTuningSet = 1;
        if (m_getNumSegments != null)
        {
          tuningsInTuningSet = m_getNumSegments();
        }
        return tuningsInTuningSet;
      }
    }

    public override double T1
    {
      get
      {
        double analysisLength = 0;
        if (m_getAnalysisLength != null)
        {
          // T1 is the analysis length supplied by the delegate.
          analysisLength = m_getAnalysisLength();
        }
        return analysisLength;
      }
    }

    public override double T2
    {
      get
      {
        double T2 = 0;
        if (m_getT2 != null)
        {
          T2 = m_getT2();
        }
        return T2;
      }
    }

    private void Initialize(GetNumberSegments getNumSegmentsDelegate, GetAnalysisLength getAnalysisLengthDelegate, GetNumberCISPRPieces getNumCISPRPiecesDelegate, GetT2 getT2Delegate, SpectrumCISPRSequencer implementationSequencer)
    {
      m_getNumSegments = getNumSegmentsDelegate;
      m_getAnalysisLength = getAnalysisLengthDelegate;
      m_getNumCISPRPieces = getNumCISPRPiecesDelegate;
      m_getT2 = getT2Delegate;
      m_implementationSequencer = implementationSequencer;
      if (m_implementationSequencer != null)
      {
        // After this, every reset of the acquisition sequencer also resets this processed
        // sequencer.
        m_implementationSequencer.ResetOccurred += Reset;
      }
    }

    private void ResetActualCISPRFastFrames()
    {
      if (UsingFastFrame)
      {
        // Int32.MaxValue puts no cap from actual frames on the requested number of data sets.
        ActualNumberCISPRDataSets = Int32.MaxValue; //reset to number of data sets requested
        m_actualFastFrames = int.MaxValue;
      }
    }
  }
}
