// Stand-in for GigaSpaces XAP.NET: the space API types (proxy interface, queries, modifiers, leases, factory).
using System;
using System.Collections.Generic;
using GigaSpaces.Core.Exceptions;

namespace GigaSpaces.Core
{
  public static class Lease
  {
    /// <summary>Lease of an entry that never expires.</summary>
    public const long FOREVER = long.MaxValue;
  }

  /// <summary>None behaves as UPDATE_OR_WRITE.</summary>
  [Flags]
  public enum WriteModifiers
  {
    None = 0,
    WRITE_ONLY = 1,
    UPDATE_ONLY = 2,
    UPDATE_OR_WRITE = 4,
    PARTIAL_UPDATE = 8,
  }

  /// <summary>DIRTY_READ also sees entries locked by another transaction; EXCLUSIVE_READ_LOCK locks what a transaction reads.</summary>
  [Flags]
  public enum ReadModifiers
  {
    None = 0,
    DIRTY_READ = 1,
    EXCLUSIVE_READ_LOCK = 2,
  }

  public class SecurityContext
  {
    public SecurityContext(string username, string password)
    {
    }
  }

  public interface ILeaseContext<T> { }

  public interface IAsyncResult<T> : IAsyncResult { }

  public delegate void AsyncCallback<T>(IAsyncResult<T> asyncResult);

  public interface IQuery<T>
  {
    string[] Projections { get; set; }
  }

  public class IdQuery<T> : IQuery<T>
  {
    public IdQuery(object id, object routing = null)
    {
      Id = id;
      Routing = routing;
    }
    public object Id { get; }
    public object Routing { get; }
    public string[] Projections { get; set; }
  }

  /// <summary>A where-clause with positional '?' parameters, numbered from 1.</summary>
  public class SqlQuery<T> : IQuery<T>
  {
    internal readonly Dictionary<int, object> Parameters = new Dictionary<int, object>();

    public SqlQuery(string query)
    {
      Query = query ?? "";
    }
    public string Query { get; }
    public string[] Projections { get; set; }

    public void SetParameter(int index, object value)
    {
      Parameters[index] = value;
    }
  }

  public interface ISpaceProxy
  {
    int Count(object template);

    ILeaseContext<T> Write<T>(T entry, ITransaction tx = null, long lease = Lease.FOREVER, long timeout = 0, WriteModifiers modifiers = WriteModifiers.None);
    ILeaseContext<T>[] WriteMultiple<T>(T[] entries, ITransaction tx = null, long lease = Lease.FOREVER, WriteModifiers modifiers = WriteModifiers.None);

    T Read<T>(T template, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None);
    T Read<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None);
    T ReadById<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None);
    T ReadIfExistsById<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None);
    T[] ReadMultiple<T>(T template, ITransaction tx, int maxItems = int.MaxValue, ReadModifiers modifiers = ReadModifiers.None);
    T[] ReadMultiple<T>(SqlQuery<T> query, ITransaction tx = null, int maxItems = int.MaxValue, ReadModifiers modifiers = ReadModifiers.None);

    T Take<T>(T template, ITransaction tx = null, long timeout = 0);
    T TakeById<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0);

    IAsyncResult<T> BeginRead<T>(T template, long timeout, AsyncCallback<T> callback, object state);
    T EndRead<T>(IAsyncResult<T> asyncResult);
    IAsyncResult<T> BeginTake<T>(T template, long timeout, AsyncCallback<T> callback, object state);
    T EndTake<T>(IAsyncResult<T> asyncResult);
  }

  public interface ITransaction : IDisposable
  {
    void Commit();
    void Abort();
  }

  public interface ITransactionManager
  {
    ITransaction Create();
    ITransaction Create(long leaseTime);
  }

  public static class GigaSpacesFactory
  {
    /// <summary>Every URL names one in-process space; each call gives a new proxy on it. The stand-in has no users, so the security context is not checked.</summary>
    public static ISpaceProxy FindSpace(string url, SecurityContext securityContext = null)
    {
      if (string.IsNullOrWhiteSpace(url))
      {
        throw new FinderException("Failed to find space: no space URL given");
      }
      return new SpaceProxy(url);
    }

    public static ITransactionManager CreateDistributedTransactionManager()
    {
      return new TransactionManager();
    }
  }
}

namespace GigaSpaces.Core.Exceptions
{
  public class FinderException : Exception
  {
    public FinderException(string message) : base(message) { }
  }

  public class EntryNotInSpaceException : Exception
  {
    public EntryNotInSpaceException(string message) : base(message) { }
  }

  /// <summary>A failure raised inside the space: entry already there, entry locked, transaction no longer active.</summary>
  public class JavaException : Exception
  {
    public JavaException(string message) : base(message) { }
  }
}
