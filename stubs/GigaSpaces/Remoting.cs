// Stand-in for GigaSpaces XAP.NET: executor remoting proxies that call the services exported into the space.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using GigaSpaces.Core;
using GigaSpaces.XAP.Remoting.Routing;

namespace GigaSpaces.XAP.Remoting
{
  public interface ISpaceRemotingInvocation
  {
    MethodInfo Method { get; }
  }

  public class SpaceRemotingResult
  {
    internal SpaceRemotingResult(object result, Exception exception)
    {
      Result = result;
      Exception = exception;
    }
    public object Result { get; }
    public Exception Exception { get; }
  }

  /// <summary>The outcome of a broadcast call on each service instance, in export order.</summary>
  public class SpaceRemotingResultsCollection : IEnumerable<SpaceRemotingResult>
  {
    readonly List<SpaceRemotingResult> m_Results;
    internal SpaceRemotingResultsCollection(List<SpaceRemotingResult> results) { m_Results = results; }
    public IEnumerator<SpaceRemotingResult> GetEnumerator() { return m_Results.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public interface IRemoteResultReducer
  {
    object Reduce(SpaceRemotingResultsCollection results, ISpaceRemotingInvocation invocation);
  }

  /// <summary>
  /// The transparent proxy behind both builders. A call goes to the services exported into the space
  /// for the interface: one of them (picked by the [ServiceRouting] argument) or, broadcast, all of them.
  /// </summary>
  internal class ServiceCallProxy : RealProxy
  {
    class Invocation : ISpaceRemotingInvocation
    {
      public MethodInfo Method { get; set; }
    }

    /// <summary>Milliseconds a call may take unless the builder says otherwise.</summary>
    internal const int DefaultTimeoutMs = 60000;

    readonly Type m_Interface;
    readonly SpaceProxy m_Space;
    readonly int m_TimeoutMs;
    readonly bool m_Broadcast;
    readonly IRemoteResultReducer m_Reducer;

    public ServiceCallProxy(Type serviceInterface, ISpaceProxy space, int timeoutMs, bool broadcast, IRemoteResultReducer reducer)
      : base(serviceInterface)
    {
      m_Space = space as SpaceProxy ?? throw new ArgumentException("The proxy is not a space found through GigaSpacesFactory");
      m_Interface = serviceInterface;
      m_TimeoutMs = timeoutMs;
      m_Broadcast = broadcast;
      m_Reducer = reducer;
    }

    public override IMessage Invoke(IMessage msg)
    {
      var call = (IMethodCallMessage)msg;
      var method = (MethodInfo)call.MethodBase;
      var args = call.Args;
      try
      {
        object result;
        if (method.DeclaringType == typeof(object))
        {
          result = method.Name == "GetHashCode" ? GetHashCode() : method.Name == "Equals" ? ReferenceEquals(GetTransparentProxy(), args[0])
            : (object)("Remoting proxy of " + m_Interface.Name + " on " + m_Space.Url);
          return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
        var services = m_Space.ServicesOf(m_Interface);
        if (services.Length == 0)
        {
          throw new RemotingException("No service " + m_Interface.FullName + " is deployed in space " + m_Space.Url);
        }
        if (!m_Broadcast)
        {
          var routing = method.GetParameters().Where(p => p.IsDefined(typeof(ServiceRoutingAttribute), true)).Select(p => args[p.Position]).FirstOrDefault();
          var service = services[routing == null ? 0 : (routing.GetHashCode() & int.MaxValue) % services.Length];
          result = Await(Task.Run(() => Call(method, service, args)));
        }
        else
        {
          var calls = services.Select(s => Task.Run(() => Call(method, s, args))).ToArray();
          var results = new List<SpaceRemotingResult>();
          foreach (var c in calls)
          {
            try { results.Add(new SpaceRemotingResult(Await(c), null)); }
            catch (Exception e) { results.Add(new SpaceRemotingResult(null, e)); }
          }
          if (m_Reducer != null)
          {
            result = m_Reducer.Reduce(new SpaceRemotingResultsCollection(results), new Invocation { Method = method });
          }
          else
          {
            // Without a reducer the first instance's outcome is the answer.
            if (results[0].Exception != null) throw results[0].Exception;
            result = results[0].Result;
          }
        }
        return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
      }
      catch (Exception e)
      {
        return new ReturnMessage(e, call);
      }
    }

    /// <summary>Arguments and result travel as copies, as they would over the wire.</summary>
    static object Call(MethodInfo method, object service, object[] args)
    {
      try
      {
        return Cloner.Copy(method.Invoke(service, args.Select(Cloner.Copy).ToArray()));
      }
      catch (TargetInvocationException e)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        throw;
      }
    }

    object Await(Task<object> call)
    {
      try
      {
        if (!call.Wait(m_TimeoutMs <= 0 ? -1 : m_TimeoutMs))
        {
          throw new TimeoutException("Remote call to " + m_Interface.Name + " did not return within " + m_TimeoutMs + " ms");
        }
      }
      catch (AggregateException e)
      {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
      }
      return call.Result;
    }
  }
}

namespace GigaSpaces.XAP.Remoting.Executors
{
  public class ExecutorRemotingProxyBuilder<T>
  {
    readonly ISpaceProxy m_Proxy;

    public ExecutorRemotingProxyBuilder(ISpaceProxy proxy)
    {
      m_Proxy = proxy;
    }

    /// <summary>Milliseconds a call may take before it fails with a TimeoutException (0 or less: no limit).</summary>
    public int Timeout { get; set; } = ServiceCallProxy.DefaultTimeoutMs;

    public T CreateProxy()
    {
      return (T)new ServiceCallProxy(typeof(T), m_Proxy, Timeout, false, null).GetTransparentProxy();
    }
  }

  public class ExecutorBroadcastRemotingProxyBuilder<T>
  {
    readonly ISpaceProxy m_Proxy;
    readonly IRemoteResultReducer m_Reducer;

    public ExecutorBroadcastRemotingProxyBuilder(ISpaceProxy proxy, IRemoteResultReducer reducer = null)
    {
      m_Proxy = proxy;
      m_Reducer = reducer;
    }

    /// <summary>Each call may take 60 seconds, the unicast builder's default timeout.</summary>
    public T CreateProxy()
    {
      return (T)new ServiceCallProxy(typeof(T), m_Proxy, ServiceCallProxy.DefaultTimeoutMs, true, m_Reducer).GetTransparentProxy();
    }
  }
}
