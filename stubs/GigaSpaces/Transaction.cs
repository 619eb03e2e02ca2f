// Stand-in for GigaSpaces XAP.NET: the distributed transaction manager and its transactions.
using System;
using System.Collections.Generic;
using GigaSpaces.Core.Exceptions;

namespace GigaSpaces.Core
{
  internal class TransactionManager : ITransactionManager
  {
    /// <summary>Lease of a transaction created without one; when it runs out the transaction is aborted.</summary>
    const long DefaultLeaseMs = 90000;

    public ITransaction Create()
    {
      return Create(DefaultLeaseMs);
    }

    public ITransaction Create(long leaseTime)
    {
      return new Transaction(leaseTime);
    }
  }

  internal class Transaction : ITransaction
  {
    readonly long m_ExpiresAt;
    readonly List<Space> m_Spaces = new List<Space>();
    bool m_Done;

    public Transaction(long leaseMs)
    {
      m_ExpiresAt = SpaceProxy.ExpiryOf(leaseMs);
    }

    public bool Expired { get { return !m_Done && DateTime.UtcNow.Ticks > m_ExpiresAt; } }

    /// <summary>Called by a space (under its lock) before it changes anything for this transaction.</summary>
    internal void Join(Space space)
    {
      lock (m_Spaces)
      {
        if (m_Done)
        {
          throw new JavaException("The transaction is no longer active");
        }
        if (!m_Spaces.Contains(space))
        {
          m_Spaces.Add(space);
        }
      }
    }

    internal void EnsureActive()
    {
      if (m_Done || Expired)
      {
        throw new JavaException("The transaction is no longer active");
      }
    }

    Space[] Finish()
    {
      lock (m_Spaces)
      {
        m_Done = true;
        return m_Spaces.ToArray();
      }
    }

    public void Commit()
    {
      if (Expired)
      {
        Abort();
        throw new JavaException("The transaction lease expired before commit; it was aborted");
      }
      EnsureActive();
      foreach (var s in Finish())
      {
        s.EndTransaction(this, true);
      }
    }

    public void Abort()
    {
      if (m_Done)
      {
        throw new JavaException("The transaction is no longer active");
      }
      foreach (var s in Finish())
      {
        s.EndTransaction(this, false);
      }
    }

    /// <summary>Aborts a transaction that is still open; after Commit or Abort it does nothing.</summary>
    public void Dispose()
    {
      if (!m_Done)
      {
        Abort();
      }
    }
  }
}
