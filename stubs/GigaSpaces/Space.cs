// Stand-in for GigaSpaces XAP.NET: the in-memory space behind every proxy of one URL (entries, leases, locks, waits).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GigaSpaces.Core.Exceptions;

namespace GigaSpaces.Core
{
  internal class Entry
  {
    public object Value;
    public object Id;
    public long ExpiresAt;
    public Transaction LockedBy;
    public bool NewInTxn, TakenInTxn;
    public object Before;
    public long BeforeExpires;
  }

  internal class LeaseContext<T> : ILeaseContext<T> { }

  /// <summary>
  /// Entries are stored as copies and handed out as copies. An entry written, updated, taken or
  /// exclusively read under a transaction is locked by it until commit or abort: other transactions
  /// and plain operations then wait for it (up to their timeout) unless they read dirty.
  /// </summary>
  internal class Space
  {
    enum Visibility { Yes, No, Locked }

    readonly List<Entry> m_Entries = new List<Entry>();
    internal readonly Dictionary<Type, List<object>> Services = new Dictionary<Type, List<object>>();

    static long Now { get { return DateTime.UtcNow.Ticks; } }

    static Visibility Visible(Entry e, Transaction tx, bool dirty)
    {
      if (e.LockedBy == null) return Visibility.Yes;
      if (e.LockedBy == tx) return e.TakenInTxn ? Visibility.No : Visibility.Yes;
      return dirty ? Visibility.Yes : Visibility.Locked;
    }

    /// <summary>Drops expired entries and ends (locally) the transactions whose lease ran out.</summary>
    void Reap(Transaction tx)
    {
      // Leases end lazily here: an expired entry, or a lapsed transaction that holds a lock in
      // this space, is cleared only when an operation on this space calls Reap, whereas XAP
      // expires leases in the background.
      foreach (var t in m_Entries.Select(e => e.LockedBy).Where(t => t != null && t.Expired).Distinct().ToList())
      {
        EndTransaction(t, false);
      }
      m_Entries.RemoveAll(e => e.LockedBy == null && e.ExpiresAt < Now);
      if (tx != null)
      {
        tx.EnsureActive();
        tx.Join(this);
      }
    }

    /// <summary>Waits on the space for a change, until the deadline; false once the deadline has passed.</summary>
    bool WaitUntil(long deadline)
    {
      var left = (deadline - Now) / TimeSpan.TicksPerMillisecond;
      if (left <= 0) return false;
      Monitor.Wait(this, (int)Math.Min(left, 1000));
      return true;
    }

    static long Deadline(long timeoutMs)
    {
      return timeoutMs <= 0 ? 0 : SpaceProxy.ExpiryOf(timeoutMs);
    }

    static void SaveBefore(Entry e)
    {
      if (!e.NewInTxn && e.Before == null)
      {
        e.Before = e.Value;
        e.BeforeExpires = e.ExpiresAt;
      }
    }

    public void EndTransaction(Transaction tx, bool commit)
    {
      lock (this)
      {
        for (int i = m_Entries.Count - 1; i >= 0; i--)
        {
          var e = m_Entries[i];
          if (e.LockedBy != tx) continue;
          if (commit ? e.TakenInTxn : e.NewInTxn)
          {
            m_Entries.RemoveAt(i);
            continue;
          }
          if (!commit && e.Before != null)
          {
            e.Value = e.Before;
            e.ExpiresAt = e.BeforeExpires;
          }
          e.LockedBy = null;
          e.NewInTxn = e.TakenInTxn = false;
          e.Before = null;
        }
        Monitor.PulseAll(this);
      }
    }

    /// <summary>Counts the committed matching entries, including those locked by a transaction.</summary>
    public int Count(Type type, Func<object, bool> match)
    {
      lock (this)
      {
        Reap(null);
        return m_Entries.Count(e => type.IsInstanceOfType(e.Value) && match(e.Value) && !e.NewInTxn);
      }
    }

    /// <summary>
    /// Reads or takes up to max matching entries. With a timeout it waits for a match to be written or
    /// unlocked; ifExists waits only while a match exists but is locked.
    /// </summary>
    public List<object> Fetch(Type type, Func<object, bool> match, SqlWhere order, Transaction tx, long timeout,
      ReadModifiers mods, int max, bool take, bool ifExists, string[] projections)
    {
      bool dirty = (mods & ReadModifiers.DIRTY_READ) != 0 && !take;
      var deadline = Deadline(timeout);
      lock (this)
      {
        while (true)
        {
          Reap(tx);
          bool locked = false;
          var hits = new List<Entry>();
          foreach (var e in m_Entries.Where(e => type.IsInstanceOfType(e.Value) && match(e.Value)))
          {
            var v = Visible(e, tx, dirty);
            if (v == Visibility.Yes) hits.Add(e);
            locked |= v == Visibility.Locked;
          }
          if (order != null) hits = order.Arrange(hits, e => e.Value).ToList();
          hits = hits.Take(Math.Max(0, max)).ToList();
          if (hits.Count > 0 || (ifExists && !locked) || !WaitUntil(deadline))
          {
            var result = hits.Select(e => projections == null ? Cloner.Copy(e.Value) : Cloner.Project(e.Value, projections)).ToList();
            foreach (var e in hits)
            {
              if (take && tx == null) m_Entries.Remove(e);
              else if (tx != null && (take || (mods & ReadModifiers.EXCLUSIVE_READ_LOCK) != 0))
              {
                e.LockedBy = tx;
                e.TakenInTxn |= take;
              }
            }
            if (take) Monitor.PulseAll(this);
            return result;
          }
        }
      }
    }

    public ILeaseContext<T> Write<T>(T obj, Transaction tx, long lease, long timeout, WriteModifiers mods)
    {
      if (obj == null) throw new ArgumentNullException(nameof(obj));
      bool update = (mods & (WriteModifiers.UPDATE_ONLY | WriteModifiers.PARTIAL_UPDATE)) != 0;
      if (update && (mods & WriteModifiers.WRITE_ONLY) != 0) throw new ArgumentException("WRITE_ONLY cannot be combined with an update modifier");
      var type = obj.GetType();
      var info = EntryType.Of(type);
      var id = info.IdOf(obj);
      var deadline = Deadline(timeout);
      lock (this)
      {
        while (true)
        {
          Reap(tx);
          var existing = id == null ? null : m_Entries.FirstOrDefault(e => e.Id != null && SqlWhere.Equal(e.Id, id)
            && (e.Value.GetType().IsAssignableFrom(type) || type.IsInstanceOfType(e.Value)));
          if (existing != null && existing.LockedBy != null && existing.LockedBy != tx)
          {
            if (WaitUntil(deadline)) continue;
            throw new JavaException("Entry " + type.Name + " " + id + " is locked by another transaction");
          }
          bool absent = existing == null || existing.TakenInTxn;
          if (absent && update) throw new EntryNotInSpaceException("Entry " + type.Name + " " + id + " is not in the space");
          if (!absent && (mods & WriteModifiers.WRITE_ONLY) != 0) throw new JavaException("Entry " + type.Name + " " + id + " is already in the space");

          object stored;
          if (!absent && (mods & WriteModifiers.PARTIAL_UPDATE) != 0)
          {
            stored = Cloner.Copy(existing.Value);
            info.MergeInto(stored, Cloner.Copy(obj));
          }
          else
          {
            stored = Cloner.Copy(obj);
            info.ClearExcluded(stored);
          }
          var version = existing == null ? 1 : EntryType.Of(existing.Value.GetType()).VersionOf(existing.Value) + 1;
          info.SetVersion(stored, version);
          info.SetVersion(obj, version);
          if (existing == null)
          {
            existing = new Entry { Id = id, NewInTxn = tx != null, LockedBy = tx };
            m_Entries.Add(existing);
          }
          else if (tx != null)
          {
            SaveBefore(existing);
            existing.LockedBy = tx;
            existing.TakenInTxn = false;
          }
          existing.Value = stored;
          existing.ExpiresAt = SpaceProxy.ExpiryOf(lease);
          Monitor.PulseAll(this);
          return new LeaseContext<T>();
        }
      }
    }
  }
}
