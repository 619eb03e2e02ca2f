/*
 * Represents one log message as a descriptor name, up to three arguments and a set of context
 * identifiers. It is built through static Create overloads that all funnel into DoCreate. Each
 * argument is kept both as an object and as its string form, so the getters still return a value
 * when only the string was set. Entries can be rendered through a translation database, turned
 * back into a TranslatableMessage, compared field by field, and reduced to a joined key of
 * identifying fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lorsalia.Utilities.Generic;



namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
    [CppJsonQt]
	public class MessageLogEntry : LogMessageInitial, IEventFloodLimitable
	{

        public virtual string DescriptorName{get ;set; }

        public virtual string EndUserId {get;set;}
        public virtual string EndUserSessionId { get; set; }
        public virtual string RemoteSessionId { get; set; }
        public virtual string RemoteHostId { get; set; }
        public virtual string StandaloneServerId { get; set; }
        public virtual string AdminSessionId {get;set;}
        public virtual string TenantId {get;set;}
        public virtual int GridPartition { get; set; }

        object m_m1;
        /// <summary>
        /// Setting stores the object and its ToString text in M1_String. Getting returns the
        /// object, or the stored string when no object is held. M2 and M3 follow the same rule.
        /// </summary>
        public object M1
        {
            get { return m_m1 ?? M1_String; }
            set
            {
                m_m1 = value;
                M1_String = m_m1?.ToString();
            }
        }
        object m_m2;
        public object M2
        {
            get { return m_m2 ?? M2_String; }
            set
            {
                m_m2 = value;
                M2_String = m_m2?.ToString();
            }
        }
        object m_m3;

        public object M3
        {
            get { return m_m3 ?? M3_String; }
            set
            {
                m_m3 = value;
                M3_String = m_m3?.ToString();
            }
        }
        public virtual string M1_String { get; set; }
        public virtual string M2_String { get; set; }
        public virtual string M3_String { get; set; }

        public virtual string Hostname { get; set; }

        #region Construction

        public MessageLogEntry() //for Json only
        {
            // Every constructor sets Hostname to the local machine name, which AssertValid relies
            // on.
            Hostname = Environment.MachineName;
        }
        private MessageLogEntry(PriorityLevel level, string module, LogMessageDescriptor id)
            : base(level, module)
        {
            Hostname = Environment.MachineName;
            DescriptorName = id.Name;
        }
        private MessageLogEntry(PriorityLevel level, string module, string id)
            : base(level, module)
        {
            Hostname = Environment.MachineName;
            DescriptorName = id;
        }

        /// <summary>
        /// Forwards using the descriptor's Name, so descr must not be null.
        /// </summary>
        public static MessageLogEntry DoCreate(LogMessageDescriptor descr, object p1, object p2, object p3, PriorityLevel level, LogMessageContext ctx, string module=null)
        {
            return DoCreate(descr.Name, p1, p2, p3, level, ctx, module);
        }

        /// <summary>
        /// An explicit module wins, otherwise ctx.LogModule is used; with neither, the assertion
        /// fails. GridPartition stays 0, and LogModule is not copied onto the entry.
        /// </summary>
        public static MessageLogEntry DoCreate(string descriptorName, object p1, object p2, object p3, PriorityLevel level, LogMessageContext ctx, string module = null)
        {
            module = module ?? ctx?.LogModule;

            Debugging.AlwaysAssert(RuntimeClientServerInterface2_Net4Error.ModuleNameMustNotBeNull, !string.IsNullOrEmpty(module));

            var i = new MessageLogEntry(level,module,descriptorName)
            {
                M1 = p1,
                M2 = p2,
                M3 = p3,
            };
            // Without a context, the identifier properties stay null.
            if (ctx != null)
            {
                i.EndUserId = ctx.EndUserId;
                i.EndUserSessionId = ctx.EndUserSessionId;
                i.RemoteSessionId = ctx.RemoteSessionId;
                i.RemoteHostId = ctx.RemoteHostId;
                i.StandaloneServerId = ctx.StandaloneServerId;
                i.TenantId = ctx.TenantId;
                i.AdminSessionId = ctx.AdminSessionId;
                i.Submodule = ctx.Submodule;
                i.InstanceId = ctx.InstanceId;
            }
            return i;
        }

        /// <summary>
        /// Builds an entry from a translatable message's descriptor name and arguments;
        /// ToTranslatable does the reverse.
        /// </summary>
        public static MessageLogEntry Create(TranslatableMessage msg,PriorityLevel level, string module, LogMessageContext ctx = null)
        {
            return DoCreate(msg.LogMessageDescriptorName, msg.M1, msg.M2, msg.M3, level, ctx, module);
        }

        public static MessageLogEntry CreateNoArgs(LogMessageDescriptorNoArgs descr, PriorityLevel level, string module, LogMessageContext ctx = null)
        {
            return DoCreate(descr, null, null, null, level, ctx, module);
        }
        public static MessageLogEntry Create(TranslationException te, PriorityLevel level, string module, LogMessageContext ctx = null)
        {
            return DoCreate(te.MessageTranslated.LogMessageDescriptorName, te.MessageTranslated.M1, te.MessageTranslated.M2, te.MessageTranslated.M3, level, ctx, module);
        }
        /// <summary>
        /// The typed overloads fill unused argument slots with null. In the three-argument overload
        /// module defaults to null, so ctx.LogModule must then supply it.
        /// </summary>
        public static MessageLogEntry Create<T1>(LogMessageDescriptor<T1> descr, T1 p1, PriorityLevel level, string module, LogMessageContext ctx = null)
        {
            return DoCreate(descr, p1, null, null, level, ctx, module);
        }
        public static MessageLogEntry Create<T1, T2>(LogMessageDescriptor<T1, T2> descr, T1 p1, T2 p2, PriorityLevel level, string module, LogMessageContext ctx = null)
        {
            return DoCreate(descr, p1, p2, null, level, ctx, module);
        }
        public static MessageLogEntry Create<T1, T2, T3>(LogMessageDescriptor<T1, T2, T3> descr, T1 p1, T2 p2, T3 p3, PriorityLevel level, string module=null, LogMessageContext ctx=null)
        {
            return DoCreate(descr, p1, p2, p3, level, ctx, module);
        }

        #endregion

        /// <summary>
        /// Shows the client creation time in local time, or an empty string when it is absent,
        /// followed by descriptor, arguments, EventId and Module.
        /// </summary>
        public override string ToString()
        {
            var str = "";
            if (ClientMessageCreationTime.HasValue)
            {
                var dt = ClientMessageCreationTime.Value;
                dt = dt.ToLocalTime();
                str = dt.ToString();
            }

            return string.Format("<MessageLogEntry '{0}' '{1}' '{2}' '{3}' '{4}' '{5}' '{6}'>", str, DescriptorName, M1, M2, M3, EventId, this.Module);

        }

            /// <summary>
            /// Asserts the property count equals the base count plus 19, so adding a property means
            /// updating both that number and this comparison. Identical references are equal; a
            /// non-MessageLogEntry is not.
            /// </summary>
            public override bool DeepCompare(object compareTo)
        
	{
        DeepCompareUtils.AssertPropertyCount<MessageLogEntry>(this, CcLoggingBaseMembers + 19);
        var withVal = compareTo as MessageLogEntry;
         if ((object) this == compareTo)
             return true;
        if (withVal == null)
            return false;			
        return DeepCompareUtils.Result(
            base.DeepCompare(withVal) &&
            DescriptorName == withVal.DescriptorName &&
            EndUserId == withVal.EndUserId &&
            TenantId == withVal.TenantId && 
            EndUserSessionId == withVal.EndUserSessionId &&
            RemoteSessionId == withVal.RemoteSessionId &&
            RemoteHostId == withVal.RemoteHostId &&
            StandaloneServerId == withVal.StandaloneServerId &&
            AdminSessionId == withVal.AdminSessionId &&
            Hostname == withVal.Hostname &&
            GridPartition == withVal.GridPartition &&
            DeepCompareUtils.DeepCompare(M1, withVal.M1) &&
            DeepCompareUtils.DeepCompare(M2, withVal.M2) &&
            DeepCompareUtils.DeepCompare(M3, withVal.M3));
        }

        /// <summary>
        /// Adds the non-null Hostname check to the base validation.
        /// </summary>
        public override void AssertValid()
        {
            base.AssertValid();
            DebuggingNoTranslate.AlwaysAssert(Hostname!=null,"Hostname should not be null");
        }

        /// <summary>
        /// Passes the argument getters, so stored strings are used where no object is held.
        /// </summary>
        public string Render(TranslationDatabase tdb, string languageId)
        {
            return tdb.Render(languageId, DescriptorName, M1, M2, M3);
        }

        public TranslatableMessage ToTranslatable()
        {
            return new TranslatableMessage
            {
                LogMessageDescriptorName = DescriptorName,
                M1 = M1,
                M2 = M2,
                M3 = M3
            };
        }

        /// <summary>
        /// Joins ten fields with ';' in a fixed order, e.g. "Desc;Host;Mod;Sub;a;b;c;Srv;Rs;Rh",
        /// and a null identifier field leaves an empty slot. Argument strings are cut to 100
        /// characters, so arguments that differ only beyond that share a key. User, tenant and
        /// admin IDs are not part of the key.
        /// </summary>
        public string DetectionKey()
        {
            var maxPropLgth = 100;
            return String.Join(";", new List<string>()
            {
                DescriptorName,
                Hostname,
                Module,
                Submodule,
                M1_String.Truncate(maxPropLgth),
                M2_String.Truncate(maxPropLgth),
                M3_String.Truncate(maxPropLgth),
                StandaloneServerId,
                RemoteSessionId,
                RemoteHostId
            });
        }

        /// <summary>
        /// Returns a shallow copy, so argument objects are shared with this entry.
        /// </summary>
        public object CreateFloodEventData()
        {
            return MemberwiseClone();
        }
    }
}
