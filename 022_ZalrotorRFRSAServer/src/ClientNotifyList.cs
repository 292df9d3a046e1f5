/*
 * Turns ChangedList into an outgoing queue kept in descending ClientNotifyPriority order. Notify
 * calls NotifyClients on each queued cell from the front and then empties the list. SetResultOfSet
 * attaches a non-Success SetVal to a queued cell so that it reaches NotifyClients.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
  public class ClientNotifyList : ChangedList {
    public ClientNotifyList(InstrumentStateDatabase db, uint priority) : base(db) {
      m_CutoffPriority = priority;
    }
    public ClientNotifyList(InstrumentStateDatabase db) : base(db) {
      m_CutoffPriority = 100;
    }

    public void Notify() {
      foreach(ChangeInfo info in m_changeList) {
        info.ChangedCell.NotifyClients(info.UserData, info.ChangeReason, info.SetVal);
      }
      RemoveAll();
    }

	/// <summary>
	/// Inserts the new cell before the first entry with a lower priority, so equal priorities keep
	/// their arrival order. For example, queued priorities 5, 3, 3 plus a new cell of priority 4
	/// give 5, 4, 3, 3. A matching cell met before that point is merged in place.
	/// </summary>
	public void AddByPriority(Cell cell, object userData, ChangeReason reason) {
      for(int i = 0; i < m_changeList.Count; ++i) {
        ChangeInfo info = m_changeList[i];
        if(info.ChangedCell == cell) {
          if(userData != null) {
            if(info.UserData != null) {
              info.UserData = cell.CombineUserData(info.UserData, userData);
            } else {
              info.UserData = userData;
            }
          }
          if(info.ChangeReason != reason) {
            info.ChangeReason |= reason;
          }
          return;
        } else if(cell.ClientNotifyPriority > info.ChangedCell.ClientNotifyPriority) {
          m_changeList.Insert(
            i, cell, userData, reason, default(SetVal));
          return;
        }
      }
      m_changeList.Add(cell, userData, reason, default(SetVal));
    }

    public void SetResultOfSet(Cell cell, SetVal setVal) {
      // Success is never stored, so such entries keep default(SetVal).
      if(setVal != SetVal.Success) {
        foreach(ChangeInfo info in m_changeList) {
          if(info.ChangedCell == cell) {
            info.SetVal = setVal;
            break;
          }
        }
      }
    }

    static string s_notifyClients = "NotifyClients called on cell {0}";
    static string s_addingCell = "Adding cell {0} to ClientNotify list";

    uint m_CutoffPriority;
  }
}
