/*
 * A WCF dispatch message inspector that enforces the origin allow list on each HTTP request.
 * AfterReceiveRequest reads the Origin and Sec-Fetch-Site headers and returns an OriginData; WCF
 * hands that back as correlationState to BeforeSendReply for the same request. Non-OPTIONS
 * requests are checked on arrival: a rejected one has its request set to null and later gets a
 * bodiless 400 reply. OPTIONS requests are checked only at reply time, when the service's reply is
 * replaced by an empty 200 carrying whatever CORS headers apply. The allow list is fetched from a
 * callback per request, and an optional callback is told each denied origin.
 */
using System;
using System.Security.Policy;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Net;

namespace Lorsalia.Utilities.Generic
{
    /// <summary>
    /// Carries per-request state from AfterReceiveRequest to BeforeSendReply.
    /// </summary>
    internal class OriginData
    {
        internal string m_Origin;
        internal bool m_IsOptions;
        internal string m_AllowedDomains;
        internal string m_SecFetchSite;
        /// <summary>
        /// Set only for rejected non-OPTIONS requests.
        /// </summary>
        internal bool m_WasBlocked;
    }

    /// <summary>
    /// This limits which origins can request the proxies; requests without an origin header are permitted.
    /// </summary>
    internal class AccessControlAllowOriginPreflightInspector : IDispatchMessageInspector
    {
        /// <summary>
        /// Invoked on every request, so a changed allow list applies without rebuilding the
        /// inspector.
        /// </summary>
        private Func<string> m_GetAllowOrigin;
        /// <summary>
        /// Optional; every call site null-checks it.
        /// </summary>
        private Action<string> m_DeniedDomain;
        public AccessControlAllowOriginPreflightInspector(Func<string> getAllowOrigin, Action<string> deniedDomain)
        {
            m_GetAllowOrigin = getAllowOrigin;
            m_DeniedDomain = deniedDomain;
        }

        #region IDispatchMessageInspector implementation
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var httpRequest = ((HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name]);

            var allow = m_GetAllowOrigin();
            var origin = httpRequest.Headers["Origin"];
            var secFetchSite = httpRequest.Headers["Sec-Fetch-Site"]; //https://web.dev/fetch-metadata/
            var referer = httpRequest.Headers["Referer"];
            if (!string.IsNullOrEmpty(origin))
                AccessControlAllowOriginUtils.DebugMessage($"after receive request: origin={origin}.  allowed origins={allow}; ");

            // Returning null makes BeforeSendReply skip the reply entirely, so no CORS headers are
            // added.
            if (string.IsNullOrEmpty(allow) || string.IsNullOrEmpty(origin)) //disabled or no origin header: allow
                return null;

            // No allow check happens here for OPTIONS; AddAcaoHeaders decides when the reply is
            // built.
            if (httpRequest.Method.Equals("OPTIONS", StringComparison.InvariantCultureIgnoreCase))
            {
                return new OriginData { m_Origin = origin, m_IsOptions = true, m_AllowedDomains = allow, m_SecFetchSite = secFetchSite };
            }
            else if (!AccessControlAllowOriginUtils.CreateAccessControlAllowOriginHeaders(origin, allow, secFetchSite, false, (h, v) => { }))
            {
                //Stop processing for non-OPTIONS
                request = null;
                // m_AllowedDomains is left unset because the blocked branch of BeforeSendReply
                // returns before any headers are built.
                return new OriginData { m_Origin = origin, m_SecFetchSite = secFetchSite, m_WasBlocked = true };
            }

            // The check above used a no-op callback. Headers are actually written when
            // AddAcaoHeaders repeats the check at reply time.
            return new OriginData {m_Origin = origin, m_SecFetchSite = secFetchSite, m_AllowedDomains = allow};
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // Null state, from a disabled list or a missing origin, skips all handling.
            var cs = correlationState as OriginData;
            if (cs != null)
            {
                if (cs.m_WasBlocked)
                {
                    // The reply is kept but turned into a 400 with no body.
                    m_DeniedDomain?.Invoke(cs.m_Origin);
                    var httpResponse = ((HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name]);
                    httpResponse.StatusCode = HttpStatusCode.BadRequest;
                    httpResponse.SuppressEntityBody = true;

                    AccessControlAllowOriginUtils.DebugMessage("blocked origin request " + cs.m_Origin);
                    return;
                }

                if (cs.m_IsOptions)
                {
                    // Discards whatever reply the service produced. MessageVersion.None yields a
                    // bare message with no SOAP envelope.
                    reply = Message.CreateMessage(MessageVersion.None, "PreflightReturn");
                    var httpResponse = new HttpResponseMessageProperty();
                    reply.Properties.Add(HttpResponseMessageProperty.Name, httpResponse);
                    httpResponse.SuppressEntityBody = true;
                    httpResponse.StatusCode = HttpStatusCode.OK;
                    AddAcaoHeaders(reply, cs);
                    return;
                }

                AddAcaoHeaders(reply, cs);
            }
        }

        /// <summary>
        /// Writes the headers onto the reply's HTTP response property. For a rejected OPTIONS
        /// request the 200 goes out without Access-Control-Allow-Origin, which browsers treat as a
        /// failed preflight.
        /// </summary>
        private void AddAcaoHeaders(Message reply, OriginData state)
        {
            var response = ((HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name]);

           //A simple Cross-Origin HTTP request is one that: its method is one of HEAD, GET or POST, and its request
           //headers are exclusively Accept, Accept-Language, Content-Language,
            //(for POST only) Content-Type, Last-Event-ID, or a CORS-safelisted request header.

            //Response headers of interest:
            //Access-Control-Allow-Origin
            //Access-Control-Allow-Headers
            //Access-Control-Allow-Methods
            //Access-Control-Allow-Credentials
            //Access-Control-Expose-Headers
            //Access-Control-Max-Age

            var added = AccessControlAllowOriginUtils.CreateAccessControlAllowOriginHeaders(state.m_Origin, state.m_AllowedDomains, state.m_SecFetchSite, state.m_IsOptions, (h, v) => { response.Headers.Add(h, v); });
            AccessControlAllowOriginUtils.DebugMessage($"origin {state.m_Origin} allowed = {added}");
            // Reports the denial here too, since rejected OPTIONS never take the m_WasBlocked
            // path.
            if (!added)
                m_DeniedDomain?.Invoke(state.m_Origin);
        }
        #endregion
    }
}
