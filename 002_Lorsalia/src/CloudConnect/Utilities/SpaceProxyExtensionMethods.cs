/*
 * Extends ISpaceProxy with writes that use fixed write-mode flags, dirty reads by id or template,
 * a locking read, Task-based read and take, and a request/reply exchange through the space. The
 * four write helpers all go through DoWrite, which only adds the flag that selects insert, update
 * or partial-update behaviour. Most synchronous reads pass no transaction and DIRTY_READ, and the
 * single-entry ones also use a zero timeout, so they return at once. The asynchronous methods
 * adapt the proxy's Begin/End pairs with Task.Factory.FromAsync. They pass the proxy as the async
 * state so the End helpers can get it back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using GigaSpaces.Core;
using GigaSpaces.Core.Executors;
using GigaSpaces.Core.Exceptions;

using Lorsalia.Utilities.Generic;

namespace Lorsalia.CloudConnect.Utilities {
  public static class SpaceProxyExtensionMethods {
    public static ILeaseContext<T> Add<T>(this ISpaceProxy proxy, T obj,
      ITransaction transaction = null,
      long leaseTimeMs = Lease.FOREVER,
      WriteModifiers additionalModifiers = 0
    ) {
      // WRITE_ONLY makes the write fail when an entry with the same id already exists. The
      // transaction wait timeout is 0.
      return DoWrite(proxy, obj, transaction, leaseTimeMs, 0, additionalModifiers | WriteModifiers.WRITE_ONLY);
    }

    public static ILeaseContext<T> AddOrUpdate<T>(this ISpaceProxy proxy, T obj,
      ITransaction transaction = null,
      long leaseTimeMs = Lease.FOREVER,
      WriteModifiers additionalModifiers = 0
    ) {
      // No write-mode flag is added, so the proxy's default applies: insert when absent, replace
      // when present.
      return DoWrite(proxy, obj, transaction, leaseTimeMs, 0, additionalModifiers);
    }

    public static ILeaseContext<T> Update<T>(this ISpaceProxy proxy, T obj,
      ITransaction transaction = null,
      long leaseTimeMs = Lease.FOREVER,
      long txnTimeout = 10000,
      WriteModifiers additionalModifiers = 0
    ) {
      // UPDATE_ONLY makes the write fail with EntryNotInSpaceException when no entry with that id
      // exists. DoWrite turns that failure into a message naming the id.
      return DoWrite(proxy, obj, transaction, leaseTimeMs, txnTimeout, additionalModifiers | WriteModifiers.UPDATE_ONLY);
    }

    public static ILeaseContext<T> PartialUpdate<T>(this ISpaceProxy proxy, T obj,
      ITransaction transaction = null,
      long leaseTimeMs = Lease.FOREVER,
      long txnTimeout = 10000,
      WriteModifiers additionalModifiers = 0
    ) {
      // PARTIAL_UPDATE writes only the non-null members of obj onto the stored entry.
      return DoWrite(proxy, obj, transaction, leaseTimeMs, txnTimeout, additionalModifiers | WriteModifiers.PARTIAL_UPDATE);
    }

    private static ILeaseContext<T> DoWrite<T>(ISpaceProxy proxy, T obj,
      ITransaction txn, long leaseTimeMs, long txnWaitTimeout, 
      WriteModifiers modifiers
    ) {
      try {
        // Write's third argument is the entry lease and its fourth is how long to wait for an
        // entry locked by a transaction, both in milliseconds.
        return proxy.Write(obj, txn, leaseTimeMs, txnWaitTimeout, modifiers);
      }
      catch (EntryNotInSpaceException) {
        // The library exception is replaced by one naming the type and id, for example "Space does
        // not contain Order having Id = 42".
        var idName = XapUtilities.SpaceIdPropertyName(obj, false);
        var idValue = XapUtilities.SpaceIdValue(obj, false);
        throw new EntryNotInSpaceException($"Space does not contain {obj.GetType().Name} having {idName} = {idValue}");
      }
    }
    
    /// <summary>
    /// Projecting only the id property keeps the read small, and a non-null result means the entry
    /// exists. A non-null routing value is sent with the id so the read goes to one partition.
    /// </summary>
    public static bool Exists<T>(this ISpaceProxy proxy, string id, object routing = null) {
      if (routing == null) {
        return proxy.ReadProjectionById<T>(id, XapUtilities.SpaceIdPropertyName(typeof(T), true)) != null;
      }
      else {
        return proxy.ReadProjectionById2<T>(id, routing, XapUtilities.SpaceIdPropertyName(typeof(T), true)) != null;
      }
    }

    /// <summary>
    /// Reads only the version property and returns its value. It returns -1 when no entry with that
    /// id is found, which callers must tell apart from a real version.
    /// </summary>
    public static int CurrentSpaceVersion<T>(this ISpaceProxy proxy, string id, object routing = null) {
      var obj = default(T);
      if (routing == null) {
        obj = proxy.ReadProjectionById<T>(id, XapUtilities.SpaceVersionPropertyName(typeof(T), true));
      }
      else {
        obj = proxy.ReadProjectionById2<T>(id, routing, XapUtilities.SpaceVersionPropertyName(typeof(T), true));        
      }
      if (obj != null)
        return XapUtilities.SpaceVersionValue(obj, true);
      else
        return -1;  //-1 means object not found
    }

    public static T ReadProjectionById<T>(this ISpaceProxy proxy, object spaceId, params string[] properties) {
      // The assertion runs before an IdQuery is built, so a null id fails here and is not passed
      // to the proxy.
      DebuggingNoTranslate.AlwaysAssertArgNotNull(spaceId, "spaceId value is null");
      var query = new IdQuery<T>(spaceId);
      query.Projections = properties;
      // A null transaction, a zero timeout and DIRTY_READ make the read return immediately, giving
      // default(T) when nothing matches.
      return proxy.Read<T>(query, null, 0, ReadModifiers.DIRTY_READ);
    }

    public static T ReadProjectionById2<T>(this ISpaceProxy proxy, object spaceId,
      object routing, params string[] properties
    ) {
      DebuggingNoTranslate.AlwaysAssertArgNotNull(spaceId, "spaceId value is null");
      // Same as ReadProjectionById, except that routing is given to IdQuery to choose the
      // partition.
      var query = new IdQuery<T>(spaceId, routing);
      query.Projections = properties;
      return proxy.Read(query, null, 0, ReadModifiers.DIRTY_READ);
    }

    public static T ReadCommittedById<T>(this ISpaceProxy space, object spaceId,
      object routingId = null, string[] projections = null
    ) {
      // Unlike the projection readers, spaceId is not asserted. A null projections array leaves
      // the query's projections unset, so the full entry is read.
      var q = new IdQuery<T>(spaceId, routingId);
      if (projections != null) {
        q.Projections = projections;
      }
      return space.ReadById(q, null, 0, ReadModifiers.DIRTY_READ);
    }

    /// <summary>
    /// Reads an object by its id and locks it for a given timeout (transaction support is mandatory).
    /// If object is locked by another thread then read fails and returns null.
    /// Space-side uses "ExclusiveReadLock" locking, which means locked entry will not be readable by others.
    /// </summary>
    /// <param name="timeout">
    /// Timeout is the amount of time the read waits for an entry to arrive. 
    /// It does not control the lock time period which is configured by the transaction.
    /// </param>
    /// <param name="execptionIfLocked">
    /// If true and object is locked by another thread then ObjectLockedException is thrown.  
    /// </param>
    public static T ReadByIdAndLock<T>(this ISpaceProxy space, Object id,
      ITransaction txn, long? timeout = null, bool execptionIfLocked = true
    ) where T : class {
      // A null timeout defaults to DefaultTimeoutSec times 1000; a value of 30 becomes 30000 ms.
      // ReadIfExists waits only while a matching entry exists but is locked, and it returns null
      // at once when the entry is absent.
      var v = space.ReadIfExistsById<T>(new IdQuery<T>(id), txn, timeout ?? (XapTransactionWrapper.DefaultTimeoutSec * 1000), ReadModifiers.EXCLUSIVE_READ_LOCK);
      // A null result is ambiguous. A dirty read outside the transaction separates an existing but
      // locked entry, which throws, from a missing one, which returns null.
      if (v == null && execptionIfLocked && space.ReadById<T>(new IdQuery<T>(id), null, 0, ReadModifiers.DIRTY_READ) != null) {
        throw new ObjectLockedException();
      }
      return v;
    }

    public static T[] ReadMultipleCommitted<T>(this ISpaceProxy proxy, T template, int maxItems = Int32.MaxValue) {
      // maxItems defaults to Int32.MaxValue, so every match is returned unless the caller caps it.
      return proxy.ReadMultiple(template, null, maxItems, ReadModifiers.DIRTY_READ);
    }

    public static T ReadCommitted<T>(this ISpaceProxy proxy, T template) {
      return proxy.Read(template, null, 0, ReadModifiers.DIRTY_READ);
    }

    [Obsolete("Use QueryBuilder instead of SqlQuery")]
    public static T[] ReadMultipleCommitted<T>(this ISpaceProxy proxy, SqlQuery<T> query, int maxItems = Int32.MaxValue) {
      return proxy.ReadMultiple(query, null, maxItems, ReadModifiers.DIRTY_READ);
    }
    
    public static T[] ReadMultipleCommitted<T>(this ISpaceProxy proxy, QueryBuilder<T> query) {
      var q = query.GetQuery();
      // The row cap comes from the builder. The 10000-row assertion is checked after the read, so
      // an oversized result is fetched before it fails.
      var count = query.GetRowLimit();
      var result = proxy.ReadMultiple(q, null, count, ReadModifiers.DIRTY_READ);
      Debugging.AlwaysAssert(CloudConnectUtilitiesError.TooManyRowsReturnedByAQuery, result.Length <= 10000);
      return result;
    }

    private static IAsyncResult DoBeginRead<T>(ISpaceProxy proxy, T template, long timeout,
      AsyncCallback callback, object state) {
      // Wraps the AsyncCallback in the proxy's own callback type. The state passed here is the
      // proxy, which DoEndRead reads back.
      return proxy.BeginRead(template, timeout, (v) => callback(v), state);
    }

    private static T DoEndRead<T>(IAsyncResult result) {
      // AsyncState holds the proxy because ReadAsync passes it as the FromAsync state argument.
      return ((ISpaceProxy)result.AsyncState).EndRead<T>((IAsyncResult<T>)result);
    }

    public static Task<T> ReadAsync<T>(this ISpaceProxy proxy, T template, long timeout) {
      // FromAsync calls DoBeginRead(proxy, template, timeout, callback, proxy). The task completes
      // with the matching entry, or null after timeout ms with no match.
      return Task.Factory.FromAsync<ISpaceProxy, T, long, T>(DoBeginRead<T>, DoEndRead<T>, proxy, template, timeout, proxy);
    }

    private static IAsyncResult DoBeginTake<T>(ISpaceProxy proxy, T template, long timeout,
      AsyncCallback callback, object state) {
      return proxy.BeginTake(template, timeout, (v) => callback(v), state);
    }

    private static T DoEndTake<T>(IAsyncResult result) {
      return ((ISpaceProxy)result.AsyncState).EndTake<T>((IAsyncResult<T>)result);
    }

    public static Task<T> TakeAsync<T>(this ISpaceProxy proxy, T template, long timeout) {
      // Works like ReadAsync, but the matched entry is removed from the space.
      return Task.Factory.FromAsync<ISpaceProxy, T, long, T>(DoBeginTake<T>, DoEndTake<T>, proxy, template, timeout, proxy);
    }
    
    public static Task<T> ProcessItemAsync<T>(this ISpaceProxy proxy,
      T request, long waitForResultTimeoutMs, long requestTimeoutDeltaMs = 1000, long resultLeaseMs = 1000 * 60,
      bool throwIfTimeout = false, bool throwIfServerError = true, bool debug = false
    ) where T: ProcessItem, new() {
      // Uses the identity map, so the task yields the reply item itself.
      return ProcessItemAsync<T, T>(proxy, request, v => v, waitForResultTimeoutMs, requestTimeoutDeltaMs, resultLeaseMs,
        throwIfTimeout, throwIfServerError, debug
      );
    }

    public static Task<R> ProcessItemAsync<T, R>(this ISpaceProxy proxy, 
      T request, Func<T, R> valueMap, long waitForResultTimeoutMs, long requestTimeoutDeltaMs = 1000, long resultLeaseMs = 1000 * 60,
      bool throwIfTimeout = false, bool throwIfServerError = true, bool debug = false
    ) where T : ProcessItem, new() {
      DebuggingNoTranslate.AlwaysAssertArgNotNull(proxy, "proxy must not be null");
      DebuggingNoTranslate.AlwaysAssertArgNotNull(request, "request must not be null");
      DebuggingNoTranslate.AlwaysAssertArg(requestTimeoutDeltaMs >= 0, "requestTimeoutDeltaMs must be >= 0");
      DebuggingNoTranslate.AlwaysAssertArg(waitForResultTimeoutMs > 0, "waitForResultTimeoutMs must be > 0");
      DebuggingNoTranslate.AlwaysAssertArg(resultLeaseMs > 0, "resultLeaseMs must be > 0");
      // For example, a wait of 5000 ms with the default delta of 1000 passes, while 1000 with 1000
      // fails this check.
      DebuggingNoTranslate.AlwaysAssertArg(waitForResultTimeoutMs > requestTimeoutDeltaMs, "waitForResultTimeoutMs must be > requestTimeoutDeltaMs");
      // The template looks for the reply: the same id and routing as the request but with
      // Processed set to true. Other members stay as new T() leaves them.
      var requestPattern = new T();
      requestPattern.Processed = true;
      var idMember = XapUtilities.SpaceIdProperty(requestPattern, true);
      // The id member may be a property or a field, and its value is copied from request by
      // reflection.
      if (idMember is PropertyInfo pi) {
        pi.SetValue(requestPattern, pi.GetValue(request));
      }
      else if (idMember is FieldInfo fi) {
        fi.SetValue(requestPattern, fi.GetValue(request));
      }
      else {
        throw new TranslationException(TranslatableMessage.Create<object>(CloudConnectUtilitiesException.UnknownSpaceIdDataType, idMember.GetType()));
      }
      var routingIdMember = XapUtilities.SpaceRoutingProperty(requestPattern, true);
      // Routing is copied separately only when it is a different member from the id.
      if (routingIdMember != idMember) {
        if (routingIdMember is PropertyInfo pi2) {
          pi2.SetValue(requestPattern, pi2.GetValue(request));
        }
        else if (routingIdMember is FieldInfo fi2) {
          fi2.SetValue(requestPattern, fi2.GetValue(request));
        }
        else {
          throw new TranslationException(TranslatableMessage.Create<object>(CloudConnectUtilitiesException.UnknownRoutingIdDataType, routingIdMember.GetType()));
        }
      }
      // The request is written with Processed false, so it does not match requestPattern until the
      // flag becomes true.
      request.Processed = false;
      request.ResultLease = resultLeaseMs;
      // The request's lease is shorter than the take's wait by the delta. With 5000 and 1000, the
      // request expires after 4000 ms while the take waits 5000 ms.
      var writeTimeout = waitForResultTimeoutMs - requestTimeoutDeltaMs;
      
      Stopwatch w = null;
      if (debug) {
        w = Stopwatch.StartNew();
        Console.WriteLine("start {0} {1}", request, TimeUtilities.NowLocal);
      }

      // The write is synchronous and finishes before the take starts. WRITE_ONLY makes it fail if
      // an entry with the same id is already present.
      proxy.Write(request, null, writeTimeout, 0, WriteModifiers.WRITE_ONLY);

      // The take removes the processed reply, so it is consumed only once. A null reply means
      // nothing matched within waitForResultTimeoutMs.
      return Task.Factory.FromAsync<ISpaceProxy, T, long, R>(DoBeginTake<T>, (asyncResult) => {
        T r = DoEndTake<T>(asyncResult);
        if (debug) {
          Console.WriteLine("end {0} {1} in {2:N0}. have result={3}, have exception={4}", request, TimeUtilities.NowLocal, w.ElapsedMilliseconds,
            r != null, r != null && r.Exception != null);
        }
        // A server error is checked before a timeout. With both flags false, a null reply reaches
        // valueMap.
        if (throwIfServerError && r != null && r.Exception is Exception e) {
          throw e;
        }
        else if (r == null && throwIfTimeout) {
          throw new TimeoutException();
        }
        else {
          return valueMap(r);
        }
      }, proxy, requestPattern, waitForResultTimeoutMs, proxy);
    }

    public static IEnumerable<object> ReadMultipleForType(this ISpaceProxy proxy, Type spaceClass) {
      // Finds by reflection the first public method named ReadMultiple with one parameter named
      // "template" and makes it generic for spaceClass. It then calls it with a new instance built
      // by the parameterless constructor and casts the result to IList.
      return ((System.Collections.IList)proxy.GetType().GetMethods().Where(m => {
        return m.Name == "ReadMultiple" && m.GetParameters().Length == 1 && m.GetParameters()[0].Name == "template";
      }).First().MakeGenericMethod(spaceClass).Invoke(proxy, new Object[] { Activator.CreateInstance(spaceClass) })).Cast<object>(); 
    }

    public static string[] ReadSpaceIDs<T>(this ISpaceProxy proxy, SqlQuery<T> query = null) {
      // A null query is replaced by an SqlQuery with an empty expression. A query passed by the
      // caller has its Projections overwritten in place.
      query = query ?? new SqlQuery<T>("");
      query.Projections = new string[] { XapUtilities.SpaceIdPropertyName(typeof(T), true) };
      // Each id is cast to string, so T's id must be a string; an id of another type throws
      // InvalidCastException.
      return proxy.ReadMultiple(query, null, Int32.MaxValue, ReadModifiers.DIRTY_READ).Select(obj => (string)XapUtilities.SpaceIdValue(obj, true)).ToArray();
    }
  }
}
