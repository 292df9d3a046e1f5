/*
 * Holds a PassFail result that starts as Invalid, and reads and writes it inside implicit ISDB
 * transactions. SetValue raises ValueChanged and sets a new status only when the value really
 * differs, but it records the acquisition time span on every call that is not read-only.
 * Invalidate resets the value to Invalid and sends a notification if it changed. ToString and
 * ToStrings show "--" when there is no valid result. Save writes the value after the base content.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
  public class PassFailResultCell : ResultCellBase, IPassFailResult
  {
    const string s_saveType = "PassFailResult";

    [Flags]
    enum changeReason
    {
      ValueChanged    = 2,
    }

    PassFail m_value;
    
    public PassFailResultCell(InstrumentStateDatabase db, String name, ResultLimitInformation info) : base(db, name, info)
    {
      Initialize(info);
    }

    public PassFailResultCell(InstrumentStateDatabase db, String name) : base(db, name)
    { 
      Initialize(null); 
    }

    public override void Save(CellArchive archive, SaveSubset saveWhat)
    {
      base.Save(archive, saveWhat);
      archive.Writer.WriteElementString(ValueElementName, AttributedEnum.ToString(Value));
    }
        
    private void Initialize(ResultLimitInformation info)
    {
      m_cellType = s_saveType;
      m_value = PassFail.Invalid;
      
      // Adding the RESULTS subset makes this cell part of saved results.
      SaveSubsetMembership = SaveSubsetMembership | SaveSubset.RESULTS;

      if (info != null)
      {
        _ = info.ResultAttributes;
      }
    }

    public PassFail Value
    {
      get
      {
        // allow value to be returned by opening a transaction,
        // even if ISDB hasn't been updated yet
        PassFail value;

        using (ISDB.BeginImplicitTransaction())
        {
          value = m_value;
        } // implicitly commit

        return value;
      }
    }

    public override void Invalidate()
    {
      using (ISDB.BeginImplicitTransaction())
      {
        // Read-only cells and cells whose status is already INVALID are left unchanged.
        if (!ReadOnly && (Status != ResultStatus.INVALID))
        {
          base.Invalidate();

          // A notification is sent only if the stored value was not already Invalid.
          if (m_value != PassFail.Invalid)
          {
            m_value = PassFail.Invalid;
            
            NewValue();
            Changed(ChangeReason.ValueChanged);
          }
        }
      } // implicitly commit
    }

    /// <summary>
    /// This overload treats the value as a full result, so its status becomes FULL_RESULTS.
    /// </summary>
    public SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan)
    {
      SetVal result;

      using (ISDB.BeginImplicitTransaction())
      {
        result = SetValueInternal(val, timeSpan, true);
      } // implicitly commit
      
      return result;
    }

    public SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan, bool fullResults)
    {
      SetVal result;

      using (ISDB.BeginImplicitTransaction())
      {
        result = SetValueInternal(val, timeSpan, fullResults);
      } // implicitly commit

      return result;
    }

    public event EventHandler ValueChanged
    {
      // Handlers are registered under ValueChanged, so they run when
      // Changed(ChangeReason.ValueChanged) is raised.
      add    {    addEvent(value, ChangeReason.ValueChanged); }
      remove { removeEvent(value, ChangeReason.ValueChanged); }
    }

    public override string ToString()
    {
      // ToString only checks for INVALID. ToStrings, by contrast, shows the value only for
      // FULL_RESULTS or CALCULATED, so for other statuses the two can differ.
      return (Status == ResultStatus.INVALID) ? "--" : AttributedEnum.ToString(m_value);
    }

    public override string[] ToStrings()
    {
      //this function needs to return two strings, so string==null means Invalid/NO value
      //secondString isn't used for anything yet...
      string[] retval;

      using (ISDB.BeginImplicitTransaction())
      {
        retval = new string[2];

        // The second string is always empty.
        retval[1] = string.Empty;
        if (Status == ResultStatus.FULL_RESULTS || Status == ResultStatus.CALCULATED)
        {
          retval[0] = AttributedEnum.ToString(m_value);
        }
        else
        {
          retval[0] = "--";
        }
      } // implicitly commit

      return retval;
    }

    private SetVal SetValueInternal(PassFail val, AcquisitionTimeSpan timeSpan, bool fullResults)
    {
      if (ReadOnly)
      {
        // A read-only cell returns at once, without recording the time span.
        return SetVal.READ_ONLY;
      }

      SetVal result = SetVal.UNCHANGED;

      if (m_value != val)
      {
        // When fullResults is true the status becomes FULL_RESULTS; when it is false the status
        // becomes CALCULATED.
        SetStatus(fullResults ? ResultStatus.FULL_RESULTS : ResultStatus.CALCULATED);
        NewValue();
        m_value = val;
        Changed(ChangeReason.ValueChanged);
        result = SetVal.CHANGED;
      }
      // The time span is recorded even when the value is unchanged and UNCHANGED is returned.
      SetAcquisitionTimeSpan(timeSpan);

      return result;
    }
  }
}
