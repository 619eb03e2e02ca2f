/*
 * Base class for a named property set whose values live in a concurrent dictionary keyed by
 * property name. The dictionary fills lazily: looking up an absent name adds a new PropertyValue
 * built from that name's definition. Sets form an inheritance chain. A root set has no parent,
 * while a non-root set must be given a parent of the same runtime type before its values are read,
 * and the getters assert this. A derived set can also be built from an existing one, either
 * sharing its dictionary or taking a shallow copy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Lorsalia.Utilities.Generic;
namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public abstract class SpacePropertySet : IPropertySet, IDeepComparable
    {
        /// <summary>
        /// Shared with another instance when built with ShareMode.ShareDictionary, so writes
        /// through either instance are seen by both.
        /// </summary>
        protected ConcurrentDictionary<string, PropertyValue> m_Properties;
        public abstract PropertySetDefinition Definition();
        public PropertySetContainerType ContainerSpaceType { get; private set; }
        public string ContainerSpaceId { get; set; }
        public string ParentObjectId { get; set; }
        public PropertySetContainerType ParentObjectType { get; private set; }
        private IPropertySet m_InheritFromPropertySet = null;
        public IPropertySet InheritFromPropertySet
        {
            get { return m_InheritFromPropertySet; }
            // A null value clears the parent without any check. Any other value must match this
            // set's exact runtime type, not just a common base.
            set
            {
                if (value != null)
                    Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.MustInheritFromPropertySetOfSameType,
                        this.GetType() == value.GetType(),
                    this.GetType().Name, value.GetType().Name);
                m_InheritFromPropertySet = value;
            }
        }

        /// <summary>
        /// Asserts the root/parent rule in both directions before returning, so a misbuilt set
        /// fails here rather than later.
        /// </summary>
        public IPropertySet InheritFrom()
        {
            if (IsRoot)
            {
                DebuggingNoTranslate.AlwaysAssert(InheritFromPropertySet == null);
                return null;
            }
            DebuggingNoTranslate.AlwaysAssert(InheritFromPropertySet != null);
            return InheritFromPropertySet;
        }

        public PropertyValue GetLocalPropertyValue(string propertyName, bool suppressInheritanceCheck = false)
        {
            // The check passes when it is suppressed per call or globally. It also passes when the
            // set is consistent: a root with no parent, or a non-root with one.
            Debugging.AlwaysAssert(
                RuntimeClientServerInterfaceError.SpacePropertySetOfTypeNotProperlyInitialized,
                suppressInheritanceCheck || PropertySetExtensions.GloballyDisableInheritance ||
                (IsRoot ? InheritFromPropertySet == null : InheritFromPropertySet != null), GetType().Name);
            // GetOrAdd stores the new value, so reading an unknown name also grows the dictionary.
            return m_Properties.GetOrAdd(propertyName, pname =>
            {
                var definition = this.Definition(pname);
                return new PropertyValue(definition, true);
            });
        }

        public bool AllValuesInherited()
        {
            // Returns true for an empty dictionary, since All over no entries is true.
            return m_Properties.All(p => p.Value.ComputeBy == PropertyComputation.Inherit);
        }

        public PropertyValue GetLocalPropertyValueNoInheritanceCheck(string propertyName, bool suppressInheritanceCheck = false)
        {
            return m_Properties.GetOrAdd(propertyName, pname =>
            {
                var definition = this.Definition(pname);
                return new PropertyValue(definition, true);
            });
        }

        /// <summary>
        /// Only literal values may be read this way. An inherited value fails the assertion rather
        /// than being resolved, and the cast throws if LocalValue is not a T.
        /// </summary>
        public T GetLocalValueNoInheritanceCheck<T>(PropertySetKey<T> prop)
        {
            var psv = m_Properties.GetOrAdd(prop.Name, pname =>
            {
                var definition = this.Definition(pname);
                return new PropertyValue(definition, true);
            });
            DebuggingNoTranslate.AlwaysAssert(psv.ComputeBy == PropertyComputation.Literal,
                "Using GetLocalValueNoInheritanceCheck with an inherited value");
            return (T)psv.LocalValue;
        }

        /// <summary>
        /// Leaves the parent unset, so callers building non-root sets must assign
        /// InheritFromPropertySet afterwards.
        /// </summary>
        protected SpacePropertySet(
            LogMessageDescriptorNoArgs name,
            bool rootOfInheritanceTree,
            PropertySetContainerType containerType,
            string containerId,
            PropertySetContainerType parentObjectType,
            string parentObjectId)
        {
            m_Properties = new ConcurrentDictionary<string, PropertyValue>();

            PsName = name.Name;
            IsRoot = rootOfInheritanceTree;
            ContainerSpaceType = containerType;
            ContainerSpaceId = containerId;
            ParentObjectType = parentObjectType;
            ParentObjectId = parentObjectId;
        }
        public enum ShareMode { ShareDictionary, ShallowCopyDictionary, }
        /// <summary>
        /// Copies the name, root flag and parent from propSet. With ShallowCopyDictionary the new
        /// dictionary is separate, so adding or removing entries on one set does not affect the
        /// other.
        /// </summary>
        protected SpacePropertySet(SpacePropertySet propSet, ShareMode mode)
        {
            switch (mode)
            {
                case ShareMode.ShareDictionary:
                    m_Properties = propSet.m_Properties;
                    break;
                case ShareMode.ShallowCopyDictionary:
                    m_Properties = new ConcurrentDictionary<string, PropertyValue>();
                    PropertySetExtensions.ShallowCopy(propSet.m_Properties, m_Properties);
                    break;
                default:
                    Debugging.AlwaysAssert(RuntimeClientServerInterfaceError.UnsupportedShareMode,
                        false, mode);
                    break;
            }
            PsName = propSet.PsName;
            IsRoot = propSet.IsRoot;
            InheritFromPropertySet = propSet.InheritFromPropertySet;
        }

        public bool IsRoot { get; set; }
        public string PsName { get; set; }
        public bool DeepCompare(object compareTo)
        {
            return PropertySetExtensions.DeepCompare(this, compareTo);
        }
        public virtual IDictionary<string, object> GetImplicitVariableBindings(string propertyName)
        {
            return null;
        }
        public static void ShallowCopy<T>(T from, T to) where T : SpacePropertySet
        {
            PropertySetExtensions.ShallowCopy(from.m_Properties, to.m_Properties);
        }

        public SourceInfo SourceInfo
        {
            get
            {
                return new SourceInfo(ParentObjectType.ToString(), ParentObjectId, GetType().Name);
            }
        }
        /// <summary>
        /// Moves the value to the new name and overwrites any entry already there. If oldName is
        /// absent, nothing changes.
        /// </summary>
        public void RenamePropertyForUpgrade(string oldName, PropertySetKey newName)
        {
            PropertyValue value;
            if (m_Properties.TryRemove(oldName, out value))
            {
                m_Properties[newName.Name] = value;
            }
        }
    }
}
