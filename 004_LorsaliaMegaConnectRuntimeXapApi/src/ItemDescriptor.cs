/*
 * Defines a named item with an id, plus the type-info object that converts it to and from the text
 * "name,id" for property sets. A list form is built on the same item parser.
 */
using System;
using System.Collections.Generic;
using Lorsalia.Utilities.Generic;


namespace Lorsalia.MegaConnect.Runtime.XapApi
{
	[Serializable]
    [RequiresBackwardCompatibility]
	public class ItemDescriptor : IDeepComparable
	{
		public string ItemName { get; set;}
		
		public string ItemId { get; set;}

        public ItemDescriptor()
		{
			// Both fields start as empty strings rather than null, so a new descriptor equals one
			// parsed from an empty string.
			ItemId = ItemName = "";
		}

		public bool DeepCompare(object _compareTo)
		{
            DeepCompareUtils.AssertPropertyCount<ItemDescriptor>(this, 2);
			if (_compareTo == this)
			{
				return true;
			}
			ItemDescriptor compareTo = _compareTo as ItemDescriptor;
			if (compareTo == null)
			{
				return DeepCompareUtils.Result(false);
			}
			return DeepCompareUtils.Result(
				this.ItemName == compareTo.ItemName &&
				this.ItemId == compareTo.ItemId);
		}
	}

    [Serializable]
    [RequiresBackwardCompatibility]
    public class ItemDescriptorTypeInfo : SimpleTypeInfo<ItemDescriptor>
    {
        public static PropertySetTypeInfo CustomType = new ItemDescriptorTypeInfo();
        /// <summary>
        /// The list definition uses ';', which differs from the ',' that separates name and id
        /// inside one item.
        /// </summary>
        public static PropertySetTypeInfo CustomTypeList = new ListTypeInfo<ItemDescriptor>(
            "list(ItemDescriptor)", "List<ItemDescriptor>", CustomType, ";");

        private ItemDescriptorTypeInfo() : base(null, null)
        {
        }

        // ItemName,ItemId
        public override object Parse(string value)
        {
            // The padding guarantees at least two tokens. For example, "Printer" becomes
            // "Printer,,,", giving ItemName "Printer" and ItemId "". Input "a,b,c" gives name "a"
            // and id "b", and "c" is dropped.
            string[] tokens = (value + ",,,").Split(',');
            return new ItemDescriptor
            {
                ItemName = tokens[0],
                ItemId = tokens[1]
            };
        }

        public override string Render(object value)
        {
            ItemDescriptor itemDescriptor = value as ItemDescriptor;
            return String.Format("{0},{1}", itemDescriptor.ItemName, itemDescriptor.ItemId);
        }

        public override object DeepCopy(object val)
        {
            return DeepCopyWithSerialization(val);
        }
    }
}
