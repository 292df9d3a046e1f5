/*
 * Gathers pending cell changes with at most one ChangeInfo per cell when entries are added through
 * Add, so repeated changes merge instead of queueing. Add combines user data through the cell's
 * CombineUserData and ORs the new reason into the existing flags. Lookups by name, by full path or
 * by reference scan the list linearly and return the first match. Enumeration hands out the
 * underlying ChangeInfos directly.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server {
  public class ChangedList : IEnumerable {
    public ChangedList(InstrumentStateDatabase db) {
      m_isdb = db;
      m_changeList = new ChangeInfos();
    }

    /// <summary>
    /// For example, a cell added with ValueChanged and then with Change1 ends up with one entry
    /// holding ValueChanged | Change1. A null userData leaves any stored data untouched.
    /// </summary>
    public void Add(Cell cell, object userData, ChangeReason reason) {
      foreach(ChangeInfo info in m_changeList) {
        if(info.ChangedCell == cell)  {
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
        }
      }
      // New cells go to the end with default(SetVal) as their set result.
      m_changeList.Add(cell, userData, reason, default(SetVal));
    }

    /// <summary>
    /// Matches on the short Name, so same-named cells on different paths return whichever came
    /// first. ContainsFull compares PathName() to tell them apart.
    /// </summary>
    public Cell Contains(string name) {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell.Name == name)
        {
          return info.ChangedCell;
        }
      }
      return null;
    }

    public Cell ContainsFull(string pathName) {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell.PathName() == pathName)
        {
          return info.ChangedCell;
        }
      }
      return null;
    }

    public Cell ContainsCell(Cell cell) {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell == cell)
        {
          return cell;
        }
      }
      return null;
    }

    /// <summary>
    /// Removes only the first matching entry.
    /// </summary>
    public void Remove(Cell cell) {
      for(int i = 0; i < m_changeList.Count ; ++i) {
        ChangeInfo info = m_changeList[i];
        if(info.ChangedCell == cell) {
          m_changeList.Remove(i);
          return;
        }
      }
    }

    public void RemoveAll() {
      m_changeList.RemoveAll();
    }

    /// <summary>
    /// Returns NoChange when no entry has that name.
    /// </summary>
    public ChangeReason GetChangeReason(string name)
    {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell.Name == name)
        {
          return info.ChangeReason;
        }
      }
      return ChangeReason.NoChange;
    }

    public ChangeReason GetChangeReason(Cell cell)
    {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell == cell)
        {
          return info.ChangeReason;
        }
      }
      return ChangeReason.NoChange;
    }

    public object GetUserData(string name) {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell.Name == name)
        {
          return info.UserData;
        }
      }
      return null;
    }

    public object GetUserData(Cell cell) {
      foreach (ChangeInfo info in m_changeList)
      {
        if (info.ChangedCell == cell)
        {
          return info.UserData;
        }
      }
      return null;
    }

    public void Dump(StreamWriter o) {
      o.Write(" ChangedList: ");
      foreach(ChangeInfo info in m_changeList) {
        o.Write(" {0} ", info.ChangedCell.Name);
      }
    }

    public IEnumerator GetEnumerator() {
      return m_changeList.GetEnumerator();
    }

    public int Count { get { return m_changeList.Count; } }
    protected InstrumentStateDatabase ISDB { get { return m_isdb; } }

    protected ChangeInfos m_changeList;
    InstrumentStateDatabase m_isdb;
  }

}
