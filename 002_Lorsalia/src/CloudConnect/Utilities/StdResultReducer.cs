/*
 * Combines the per-partition results of a broadcast remoting call into one value. Exceptions are
 * handled first. Otherwise the runtime type of the first result decides the merge: a custom
 * reducer, a sum of ints, a logical AND of bools, merged timer data, applications deduplicated by
 * signature, or lists concatenated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GigaSpaces.XAP.Remoting;

using Lorsalia.Utilities.Generic;
using Lorsalia.MegaConnect.Runtime.XapApi;

namespace Lorsalia.CloudConnect.Utilities {
  public class StdResultReducer : IRemoteResultReducer {
    public object Reduce(SpaceRemotingResultsCollection results, ISpaceRemotingInvocation invocation) {
      // Any exception from any partition stops the merge, even when other partitions succeeded.
      var exceptions = results.Where(r => r.Exception != null).Select(r => r.Exception).ToList();
      if (exceptions.Any()) {
        // When every exception is a CloudConnectSimpleException, only the first is rethrown; mixed
        // kinds are wrapped together.
        if (exceptions.All(e => e is CloudConnectSimpleException)) {
          throw exceptions.First();
        }
        throw new System.AggregateException("Exception(s) in broadcast call to " + invocation.Method.Name, exceptions.ToArray());
      }

      if (results.First().Result is ISupportsResultReducer) {
        return ((ISupportsResultReducer)results.First().Result).Reduce(results.Select(r => r.Result));
      }
      else if (results.First().Result is int) {
        // For example, partition results 3 and 4 return 7.
        return results.Select(r => (int)r.Result).Sum();
      }
      else if (results.First().Result is bool) {
        return results.All(r => (bool)r.Result);
      }
      else if (results.First().Result is List<TimerData>) {
        return NamedTimerCollection.MergeResults(
          results.Select(r => (List<TimerData>)r.Result).ToArray()
        );
      }
      else if (results.First().Result is List<BrowsingApplication>) {
        Dictionary<string, BrowsingApplication> signatureToApp = new Dictionary<string, BrowsingApplication>();
        foreach (List<Lorsalia.MegaConnect.Runtime.XapApi.BrowsingApplication> apps in results.Select(r=> (List<Lorsalia.MegaConnect.Runtime.XapApi.BrowsingApplication>) r.Result)) {
          foreach (BrowsingApplication app in apps) {
            // A later application with the same signature overwrites an earlier one, so the last
            // one seen is kept.
            signatureToApp[app.Signature()] = app;
          }
        }
        return signatureToApp.Values.ToList();
      }
      else if (results.First().Result is IList) {
        // Later lists are appended into the first result's list, which is changed in place and
        // returned.
        var result = (IList)results.First().Result;
        foreach (var v in results.Skip(1).Select(r => r.Result)) {
          foreach (var entry in (IList)v) {
            result.Add(entry);
          }
        }
        return result;
      }
      // An unrecognised result type, including a null first result, yields null.
      return null;
    }
  }
}
