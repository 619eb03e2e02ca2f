// Stand-in for GigaSpaces XAP.NET: the space proxy that FindSpace returns, over the in-memory space of its URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace GigaSpaces.Core
{
  /// <summary>
  /// Read, take and count go by template (its non-null members, see EntryType.Matches; entries of the
  /// template's class and subclasses), by IdQuery (id, and routing when given) or by SqlQuery (where-clause).
  /// Services exported here answer the executor remoting proxies built on any proxy of the same URL.
  /// </summary>
  public class SpaceProxy : ISpaceProxy
  {
    /// <summary>
    /// Each URL names one in-memory Space in this process-wide table, shared by every proxy built
    /// with that URL; nothing is contacted over the network, unlike XAP, where a remote URL reaches
    /// a space in another process.
    /// </summary>
    static readonly Dictionary<string, Space> s_Spaces = new Dictionary<string, Space>();
    readonly Space m_Space;

    internal SpaceProxy(string url)
    {
      Url = url;
      lock (s_Spaces)
      {
        if (!s_Spaces.TryGetValue(url, out m_Space))
        {
          s_Spaces[url] = m_Space = new Space();
        }
      }
    }

    public string Url { get; }

    /// <summary>
    /// Exports a service object into the space under the interface TService, as a deployed processing
    /// unit would. Each export is one instance (partition): executor proxies route a call to one of them
    /// by its [ServiceRouting] argument, broadcast proxies call all of them.
    /// </summary>
    public void ExportService<TService>(TService service)
    {
      lock (m_Space.Services)
      {
        List<object> list;
        if (!m_Space.Services.TryGetValue(typeof(TService), out list))
        {
          m_Space.Services[typeof(TService)] = list = new List<object>();
        }
        list.Add(service);
      }
    }

    internal object[] ServicesOf(Type serviceType)
    {
      lock (m_Space.Services)
      {
        List<object> list;
        return m_Space.Services.TryGetValue(serviceType, out list) ? list.ToArray() : new object[0];
      }
    }

    internal static long ExpiryOf(long leaseMs)
    {
      var now = DateTime.UtcNow.Ticks;
      return leaseMs <= 0 || leaseMs >= (long.MaxValue - now) / TimeSpan.TicksPerMillisecond ? long.MaxValue : now + leaseMs * TimeSpan.TicksPerMillisecond;
    }

    static Transaction Txn(ITransaction tx)
    {
      if (tx != null && !(tx is Transaction)) throw new ArgumentException("The transaction was not created by this space's transaction manager");
      return (Transaction)tx;
    }

    static Func<object, bool> ByTemplate(object template)
    {
      if (template == null) return x => true;
      var type = EntryType.Of(template.GetType());
      return x => type.Matches(template, x);
    }

    T[] ByTemplate<T>(T template, ITransaction tx, long timeout, ReadModifiers mods, int max, bool take, bool ifExists = false)
    {
      var type = template == null ? typeof(T) : template.GetType();
      return m_Space.Fetch(type, ByTemplate(template), null, Txn(tx), timeout, mods, max, take, ifExists, null).Cast<T>().ToArray();
    }

    T[] ById<T>(IdQuery<T> q, ITransaction tx, long timeout, ReadModifiers mods, bool take, bool ifExists = false)
    {
      return m_Space.Fetch(typeof(T), x => EntryType.Of(x.GetType()).IdMatches(x, q.Id, q.Routing), null, Txn(tx), timeout, mods, 1, take, ifExists, q.Projections)
        .Cast<T>().ToArray();
    }

    public int Count(object template)
    {
      return m_Space.Count(template.GetType(), ByTemplate(template));
    }

    public ILeaseContext<T> Write<T>(T entry, ITransaction tx = null, long lease = Lease.FOREVER, long timeout = 0, WriteModifiers modifiers = WriteModifiers.None)
    {
      return m_Space.Write(entry, Txn(tx), lease, timeout, modifiers);
    }

    public ILeaseContext<T>[] WriteMultiple<T>(T[] entries, ITransaction tx = null, long lease = Lease.FOREVER, WriteModifiers modifiers = WriteModifiers.None)
    {
      return entries.Select(e => Write(e, tx, lease, 0, modifiers)).ToArray();
    }

    public T Read<T>(T template, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None)
    {
      return ByTemplate(template, tx, timeout, modifiers, 1, false).FirstOrDefault();
    }

    public T Read<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None)
    {
      return ById(query, tx, timeout, modifiers, false).FirstOrDefault();
    }

    public T ReadById<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None)
    {
      return Read(query, tx, timeout, modifiers);
    }

    public T ReadIfExistsById<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0, ReadModifiers modifiers = ReadModifiers.None)
    {
      return ById(query, tx, timeout, modifiers, false, true).FirstOrDefault();
    }

    /// <summary>All entries matching the template (callers find this overload by reflection).</summary>
    public T[] ReadMultiple<T>(T template)
    {
      return ReadMultiple(template, null);
    }

    public T[] ReadMultiple<T>(T template, ITransaction tx, int maxItems = int.MaxValue, ReadModifiers modifiers = ReadModifiers.None)
    {
      return ByTemplate(template, tx, 0, modifiers, maxItems, false);
    }

    public T[] ReadMultiple<T>(SqlQuery<T> query, ITransaction tx = null, int maxItems = int.MaxValue, ReadModifiers modifiers = ReadModifiers.None)
    {
      var where = new SqlWhere(query.Query, query.Parameters);
      return m_Space.Fetch(typeof(T), where.Filter, where, Txn(tx), 0, modifiers, maxItems, false, false, query.Projections).Cast<T>().ToArray();
    }

    public T Take<T>(T template, ITransaction tx = null, long timeout = 0)
    {
      return ByTemplate(template, tx, timeout, ReadModifiers.None, 1, true).FirstOrDefault();
    }

    public T TakeById<T>(IdQuery<T> query, ITransaction tx = null, long timeout = 0)
    {
      return ById(query, tx, timeout, ReadModifiers.None, true).FirstOrDefault();
    }

    public IAsyncResult<T> BeginRead<T>(T template, long timeout, AsyncCallback<T> callback, object state)
    {
      return AsyncResult<T>.Start(() => Read(template, null, timeout), callback, state);
    }

    public T EndRead<T>(IAsyncResult<T> asyncResult)
    {
      return ((AsyncResult<T>)asyncResult).End();
    }

    public IAsyncResult<T> BeginTake<T>(T template, long timeout, AsyncCallback<T> callback, object state)
    {
      return AsyncResult<T>.Start(() => Take(template, null, timeout), callback, state);
    }

    public T EndTake<T>(IAsyncResult<T> asyncResult)
    {
      return ((AsyncResult<T>)asyncResult).End();
    }
  }

  internal class AsyncResult<T> : IAsyncResult<T>
  {
    readonly ManualResetEvent m_Done = new ManualResetEvent(false);
    T m_Result;
    Exception m_Error;

    AsyncResult(object state)
    {
      AsyncState = state;
    }

    public object AsyncState { get; }
    public WaitHandle AsyncWaitHandle { get { return m_Done; } }
    public bool CompletedSynchronously { get { return false; } }
    public bool IsCompleted { get; private set; }

    public static AsyncResult<T> Start(Func<T> operation, AsyncCallback<T> callback, object state)
    {
      var r = new AsyncResult<T>(state);
      ThreadPool.QueueUserWorkItem(_ =>
      {
        try { r.m_Result = operation(); }
        catch (Exception e) { r.m_Error = e; }
        r.IsCompleted = true;
        r.m_Done.Set();
        callback?.Invoke(r);
      });
      return r;
    }

    public T End()
    {
      m_Done.WaitOne();
      if (m_Error != null) ExceptionDispatchInfo.Capture(m_Error).Throw();
      return m_Result;
    }
  }
}
