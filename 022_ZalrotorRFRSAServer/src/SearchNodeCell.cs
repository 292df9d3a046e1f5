using System;
using Zalrotor.RF.RSA.Shared;
using System.Xml;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Server
{
  #region SearchNodeCell

  /// <summary>
  /// Maintains the struct of a search expression node in the System database.
  /// </summary>
  public class SearchNodeCell : Cell, ISearchNodeInternal
  {
    private static string s_searchOpTypeElementName = "Type";
    private static string s_searchOpOutputElementName = "Output";
    private static string s_measNameElementName = "MeasurementName";
    private static string s_measIdElementName = "MeasurementId";
    private static string s_resultNameElementName = "ResultName";
    private static string s_resultIdElementName = "ResultId";
    private static string s_cellType = "SearchNode";
    private static string s_operationsElementName = "SearchOperations";
    private static string s_operationElementName = "SearchOperation";
    private static string s_enabledElementName = "SearchEnabled";

    #region Public Methods and Properties

    #region Construction/Destruction
    /// <summary>
    /// Constructor specifies database with which this cell is associated, the name of the cell, and
    /// and the Measurement ID to which to link. 
    /// </summary>
    /// <param name="db"></param>
    /// <param name="name">Name of the Cell</param>
    /// <param name="source">Measurement/Result to which to link</param>
    public SearchNodeCell(InstrumentStateDatabase db, string name, ISearchSystemInternal search, ResultLimitInformation source, ISearchOperationInternal operation)
      :
      base(db, name)
    {
      Initialize(search, source, operation);
    }


    /// <summary>
    /// Handle disposing of all resources belonging to the SearchNodeCell
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();

      if (m_resultAvailable != null)
        m_resultAvailable.Dispose();

      if (m_searchEnabled != null)
        m_searchEnabled.Dispose();

      DisposeCachedOperations();

      if (m_statusConditions != null)
      {
        // Remove all conditions as the state is no longer valid
        m_statusConditions.RemoveStatusCondition(StatusConditionInformation.ChildContainsErrors.Identifier);
        m_statusConditions.RemoveStatusCondition(StatusConditionInformation.ChildResultDisposed.Identifier);
      }

      Unsubscribe();
    }
    #endregion

    #region Save/Restore
    /// <summary>
    /// Called by InstrumentStateDatabase.SaveAs to save the result to an XML file.  Derived classes must implement this.
    /// </summary>
    /// <param name="archive">Capture systems cell archive</param>
    /// <param name="saveWhat">This is always SaveSubset.allXml</param>
    public override void Save(CellArchive archive, SaveSubset saveWhat)
    {
      base.Save(archive, saveWhat);
      archive.Writer.WriteElementString(s_enabledElementName, XmlConvert.ToString(m_searchEnabled.Value));
      archive.Writer.WriteElementString(s_measIdElementName, m_measurementId);
      archive.Writer.WriteElementString(s_measNameElementName, m_measurementName);
      archive.Writer.WriteElementString(s_resultIdElementName, XmlConvert.ToString(m_resultId));
      archive.Writer.WriteElementString(s_resultNameElementName, m_resultName);

      // Create a list of all cached search operations, ensuring that the current operation is written first
      archive.Writer.WriteStartElement(s_operationsElementName);
      SaveOperation(archive, saveWhat, m_operation);
      foreach (ISearchOperationInternal cachedOp in m_cachedOperations)
      {
        if (cachedOp != m_operation)
          SaveOperation(archive, saveWhat, cachedOp);
      }
      archive.Writer.WriteEndElement();
    }


    /// <summary>
    /// Called by InstrumentStateDatabase.RecallState to restore us from an XML file.
    /// </summary>
    /// <param name="archive">Capture systems cell archive</param>
    /// <param name="restoreWhat">This is always SaveSubset.allXml</param>
    public override void Restore(CellArchive archive, SaveSubset restoreWhat)
    {
      m_searchEnabled.Value = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_enabledElementName));
      // Elements are read in the same order Save writes them; reordering either side breaks
      // recall.
      m_measurementId = archive.Reader.ReadElementString(s_measIdElementName);
      m_measurementName = archive.Reader.ReadElementString(s_measNameElementName);
      m_resultId = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_resultIdElementName));
      m_resultName = archive.Reader.ReadElementString(s_resultNameElementName);

      // Restore search operations
      DisposeCachedOperations();
      m_operation = null;
      // Looks up the linked result before the operations are rebuilt, so the first restored
      // operation can be bound to it.
      Result = m_search.GetResult(m_measurementId, m_resultId);

      archive.Reader.ReadStartElement(s_operationsElementName);
      // The first stored operation becomes the current one, because Save always writes the current
      // operation first.
      ISearchOperationInternal curOp = RestoreOperation(archive, restoreWhat);
      if (curOp != null)
      {
        m_cachedOperations.Add(curOp);
        m_operation = curOp;
        m_operation.Result = m_result;
        while ((curOp = RestoreOperation(archive, restoreWhat)) != null)
          m_cachedOperations.Add(curOp);
      }
      // Skips any operation that was not consumed, so the reader sits on the closing element.
      archive.SkipToEndElement(s_operationsElementName);
      archive.Reader.ReadEndElement();
    }

    #endregion
    #region Search mechanics
    /// <summary>
    /// Update event is called on the system, capture and analysis objects or defferal to make sure that the
    /// cell is in a valid state before the recall or end of measurement event.
    /// </summary>
    public override void Update()
    {
      base.Update();
      if (ISDB.ParameterChangeReasonIncludes(m_search.SearchEnabled, ChangeReason.ValueChanged) || 
        ISDB.CellChangeReasonIncludes(m_searchEnabled, ChangeReason.ValueChanged))
      {
        OnStatusChanged(m_result, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Ensure the measurement ID and Result ID we are locked to are still valid
    /// </summary>
    public void ValidateSource()
    {
      Result = m_search.GetResult(m_measurementId, m_resultId);
    }


    /// <summary>
    /// If the enable flag is set, properly performs the applicable search operations and sets the active limit lines
    /// into the appropriate results
    /// </summary>
    public ISearchResult[] Search()
    {
      ISearchResult[] ret = null;
      using (ISDB.BeginImplicitTransaction())
      {
        // Search returns null unless the node has an operation and an available result, and the
        // node itself is enabled.
        if (m_operation != null && m_result != null && 
          m_result.Status == ResultStatus.Available && m_searchEnabled.Value == true)
        {
          // Calculate Limit line for this node only
          ret = m_operation.Operation(m_result);
        }
      }
      return ret;
    }
    #endregion
    #region Public properties
    /// <summary>
    /// The Measurement ID of the Cell we link to
    /// </summary>
    public string MeasurementId
    {
      get
      {
        string ret;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_measurementId;
        }
        return ret;
      }
    }

    /// <summary>
    /// The Result ID of the Cell we link to
    /// </summary>
    public int ResultId
    {
      get
      {
        int ret;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_resultId;
        }
        return ret;
      }
    }

    /// <summary>
    /// The Result Info that this class wraps and which indicates the result locked to
    /// </summary>
    public ResultLimitInformation Source
    {
      get
      {
        ResultLimitInformation ret;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_source;
        }
        return ret;
      }

      set
      {
        using (ISDB.BeginImplicitTransaction())
        {
          if (m_source != value)
          {
            // A copy is stored so later changes to the caller's object do not alter the link.
            m_source = new ResultLimitInformation(value);
            if (m_source != null)
            {
              m_measurementId = m_source.MeasurementId;
              m_measurementName = m_source.MeasurementName;
              m_resultId = m_source.Id;
              m_resultName = m_source.Name;
            }

            // If the source has changed and the search operation has not, attempt to change
            // the search operation to one that is valid for the new source.  If no operation
            // is valid, then the search operation will be null.
            if (m_operation != null && !m_operation.ApplicableToSource(m_source))
              ChangeSearchOp(m_source);

            ValidateSource();
          }
        }
      }
    }

    /// <summary>
    /// The Measurement Name of the Cell we link to
    /// </summary>
    public string MeasurementName
    {
      get
      {
        string ret;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_measurementName;
        }
        return ret;
      }
    }

    /// <summary>
    /// The Result Name of the Cell we link to
    /// </summary>
    public string ResultName
    {
      get
      {
        string ret;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_resultName;
        }
        return ret;
      }
    }

    /// <summary>
    /// The current ISearchOperation assigned this node.  Setting this property to an operation whose output
    /// name differs from the existing search operation changes the operation that will be applied the next
    /// time the Search() method is called and creates a Change1 notification.
    /// </summary>
    public ISearchOperation SearchOperation
    {
      get
      {
        ISearchOperation ret = null;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_operation;
        }
        return ret;
      }

      set
      {
        using (ISDB.BeginImplicitTransaction())
        {
          string oldOutput = (m_operation != null ? m_operation.Output : null);
          string newOutput = (value != null ? value.Output : null);
          // Operations are compared only by output name; a different instance with the same output
          // sends no event.
          bool sendEvent = (oldOutput != newOutput);
          if (sendEvent)
          {
            ChangeSearchOp(value as ISearchOperationInternal);
            Changed(ChangeReason.Change1); // Retranslate
          }
        }
      }
    }

    /// <summary>
    /// Status of the measurement to which this node links.  Will be true when the result from this
    /// measurement is available.
    /// </summary>
    public IBooleanParameter ResultAvailable
    {
      get
      {
        return m_resultAvailable;
      }
    }

    /// <summary>
    /// Holds whether or not this node should be used in the search operations or not
    /// </summary>
    public IBooleanParameter SearchEnabled
    {
      get
      {
        return m_searchEnabled;
      }
    }

    /// <summary>
    /// Event raised to indicate that the search operation for the mode is changed.  
    /// </summary>
    public event EventHandler NodeChanged
    {
      add { addEvent(value, ChangeReason.Change1); }
      remove { removeEvent(value, ChangeReason.Change1); }
    }
    #endregion
    #endregion

    #region Private methods
    private void Initialize(ISearchSystemInternal search, ResultLimitInformation source, ISearchOperationInternal op)
    {
      m_cellType = SearchNodeCell.s_cellType;
      m_resultAvailable = new BooleanCell(ISDB, "resultAvail", false, false);
      m_searchEnabled = new BooleanCell(ISDB, "enabled", true, true);
      MakeDependentOn(search.SearchEnabled); // System
      MakeDependentOn(m_searchEnabled); // Node

      m_statusChangedDelegate = new EventHandler(OnStatusChanged);
      m_search = search;
      if (m_search != null)
      {
        IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance(m_search.AnalysisId);
        if (analysis != null)
          m_statusManager = analysis.SystemParameters.StatusManager;
      }

      // Setting Source through the property looks up the result and subscribes, so m_search must
      // already be set.
      Source = source;
      SearchOperation = op;
    }

    private void Subscribe()
    {
      Unsubscribe();

      if (m_result != null && m_search != null)
      {
        // Status changes and disposal both go to OnStatusChanged, which updates the error and
        // disposed conditions.
        m_statusChangedSubscription = m_search.Subscribe(m_result, "StatusChanged", m_statusChangedDelegate, true);
        m_disposedSubscription = m_search.Subscribe(m_result, "Disposed2", m_statusChangedDelegate, true);
        m_subscribed = true;
      }
    }

    private void Unsubscribe()
    {
      if (m_result != null && m_search != null)
      {
        if (m_statusChangedSubscription != null)
          m_search.Unsubscribe(m_statusChangedSubscription);
        if (m_disposedSubscription != null)
          m_search.Unsubscribe(m_disposedSubscription);
        m_subscribed = false;
        m_statusChangedSubscription = null;
        m_disposedSubscription = null;
      }
    }

    private IResult Result
    {
      get
      {
        IResult ret;
        using (ISDB.BeginImplicitTransaction())
        {
          ret = m_result;
        }
        return ret;
      }
      set
      {
        using (ISDB.BeginImplicitTransaction())
        {
          if (m_result != value)
          {
            // Unsubscribe any previous status subscriptions.
            Unsubscribe();
            // Update internal Result state
            m_result = value;

            // Update subscriptions
            Subscribe();

            // Update any external parameters based upon the new state
            m_resultAvailable.Value = (value == null) ? false : true;
            // Setting Source can reenter this setter through ValidateSource; the m_result
            // comparison stops the recursion.
            if (value != null)
              Source = value.ResultInformation;
            if (m_operation != null)
              m_operation.Result = value;

            if (m_statusManager != null && m_result != null && m_result.ResultInformation != null)
              m_statusConditions = m_statusManager.GetInterfaceForMeasurementConditions(m_result.ResultInformation.MeasurementId);

            Changed(ChangeReason.Change1);
          }
        }
      }
    }

    private void OnStatusChanged(object sender, EventArgs e)
    {
      if (m_statusConditions == null)
        return;

      if (m_result != null)
      {
        bool resultContainsErrors = false;
        bool resultDisposed = false;

        // If this node is disabled, we don't care about the Results status
        if (m_search.SearchEnabled.Value == true && m_searchEnabled.Value == true)
        {
          if (m_result.Disposed)
          {
            resultDisposed = true;
            // A disposed result is dropped, unsubscribing and clearing ResultAvailable, before the
            // disposed condition is set.
            Result = null;
          }
          else
          {
            if (m_result.Status == ResultStatus.Error)
              resultContainsErrors = true;
          }
        }

        if (resultContainsErrors)
          m_statusConditions.AddStatusCondition(StatusConditionInformation.ChildContainsErrors);
        else
          m_statusConditions.RemoveStatusCondition(StatusConditionInformation.ChildContainsErrors.Identifier);

        if (resultDisposed)
          m_statusConditions.AddStatusCondition(StatusConditionInformation.ChildResultDisposed);
        else
          m_statusConditions.RemoveStatusCondition(StatusConditionInformation.ChildResultDisposed.Identifier);
      }
    }

    private ISearchOperationInternal ChangeSearchOp(ISearchOperationInternal op)
    {
      ISearchOperationInternal newOperation = op;
      // Replacing the search operation with null is not supported.
      if (op == null)
        return null;

      // If the current operation is valid for the Source, then ensure its output is set.
      // If it isn't then try to find any other operations is the cache that will work.
      if (m_operation != null)
      {
        // Attempt to change the search operation in place, so that it doesn't matter
        // which search operation is being used so long the output is the same as the
        // new operation.
        if (!m_operation.ChangeOutput(op.Output))
        {
          // Changing the search operations output name failed, implying that it is not
          // appropriate for the Result source, so check all the other cached operations
          // to see if any one of them can handle this source.
          ISearchOperationInternal found = null;
          foreach (ISearchOperationInternal cachedOp in m_cachedOperations)
          {
            if (cachedOp != m_operation && cachedOp.ChangeOutput(op.Output))
            {
              // A usable search operation is already cached, so use it
              found = cachedOp;
              m_operation = cachedOp;
              m_operation.Result = m_result;
              newOperation = null;
              break;
            }
          }
          if (found != null)
          {
            // Found the operation within our list, so remove it and reinsert it at the
            // top of the list.  This forces an LRU behavior.
            m_cachedOperations.Remove(found);
            // The reused operation moves to the front, so the list stays in most-recently-used
            // order.
            m_cachedOperations.Insert(0, found);
          }
        }
        else
          newOperation = null;        
      }

      // Ignore, if the an exact copy of the operation already exists (either current op,
      // or one already in the cache).  Otherwise, clone it.
      if (newOperation != null)
      {
        // The clone is added to the beginning of the LRU chain. 
        ISearchOperationInternal newOp = (ISearchOperationInternal)newOperation.Clone();
        m_cachedOperations.Insert(0, newOp);
        m_operation = newOp;
        m_operation.Result = m_result;
      }
      return newOperation;
    }

    /// <summary>
    /// Finds an alternate search operation that can be used to compute limit lines for the
    /// specific result type.
    /// </summary>
    /// <param name="source">
    ///   The Result Limit Information of the result for which to find search operations.
    /// </param>
    /// <returns>
    ///   the search operation found; null, if there is no search operation
    ///   that can be used. 
    /// </returns>
    private ISearchOperationInternal ChangeSearchOp(ResultLimitInformation source)
    {
      ISearchOperationInternal operation = null;
      foreach (ISearchOperationInternal cachedOp in m_cachedOperations)
      {
        if (cachedOp != m_operation && cachedOp.ApplicableToSource(source))
        {
          operation = cachedOp;
          break;
        }
      }
      if (operation == null)
      {
        // Only the first operation the search system offers for the source is used; the clone goes
        // at the end of the cache.
        ISearchOperation[] operations = m_search.GetOperations(m_source);
        if (operations != null && operations.Length > 0)
        {
          ISearchOperationInternal newOp = (operations[0] as ISearchOperationInternal).Clone() ;
          m_cachedOperations.Add(newOp);
          operation = newOp;
        }
      }
      if (operation != null)
        m_operation = operation;

      return operation; 
    }

    private void SaveOperation(CellArchive archive, SaveSubset saveWhat, ISearchOperationInternal op)
    {
      if (op != null)
      {
        archive.Writer.WriteStartElement(s_operationElementName);
        // The runtime type name is stored so CreateSearchOperation can rebuild the same kind of
        // operation on restore.
        archive.Writer.WriteElementString(s_searchOpTypeElementName, op.GetType().ToString());
        archive.Writer.WriteElementString(s_searchOpOutputElementName, op.Output);
        op.Save(archive.Writer);
        archive.Writer.WriteEndElement();
      }
    }

    private void DisposeCachedOperations()
    {
      foreach (ISearchOperationInternal oldOp in m_cachedOperations)
        oldOp.Dispose();
      m_cachedOperations.Clear();
    }

    private ISearchOperationInternal RestoreOperation(CellArchive archive, SaveSubset restoreWhat)
    {
      ISearchOperationInternal ret = null;
      if (archive.SkipToNextChildInComplexElement(s_operationsElementName, s_operationElementName))
      {
        archive.Reader.ReadStartElement(s_operationElementName);
        string opType = archive.Reader.ReadElementString(s_searchOpTypeElementName);
        string opOutput = archive.Reader.ReadElementString(s_searchOpOutputElementName);
        ret = m_search.CreateSearchOperation(opType, opOutput);
        if (ret != null)
        {
          string opName = archive.Reader.Name;
          archive.Reader.ReadStartElement();
          ret.Restore(archive.Reader);
          archive.SkipToEndElement(opName);
          archive.Reader.ReadEndElement();
        }
        else
          // If we can't restore this operation, take a 'blank' read on the stream
          archive.Reader.Read();
        archive.SkipToEndElement(s_operationElementName);
        archive.Reader.ReadEndElement();
      }
      return ret;
    }
    #endregion
    #region data members

    private BooleanCell m_resultAvailable;
    private BooleanCell m_searchEnabled;
    private ISearchOperationInternal m_operation;
    private IResult m_result;
    private string m_measurementName;
    private string m_measurementId;
    private string m_resultName;
    private int m_resultId;
    private ResultLimitInformation m_source;
    private ISearchSystemInternal m_search;
    private bool m_subscribed;
    private object m_statusChangedSubscription;
    private object m_disposedSubscription;
    private EventHandler m_statusChangedDelegate;
    private List<ISearchOperationInternal> m_cachedOperations = new List<ISearchOperationInternal>();
    private IStatusConditionsManager m_statusManager;
    private IStatusConditions m_statusConditions;

    public enum changeReason
    {
      NodeChanged = 32
    }
    #endregion
  }
  #endregion

}
