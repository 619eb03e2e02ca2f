/*
 * Base for browsed entries, holding a name, path, full path and label. Once Path is set to a
 * non-null value it ends in a backslash, and Label falls back to the name without its extension.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Concurrent;
using Lorsalia.Utilities.Generic;

namespace Lorsalia.MegaConnect.Runtime.XapApi
{
    [Serializable]
    [RequiresBackwardCompatibility]
    public class BrowsingItem
	{
		public string Name;

	    private string m_Path;
		public string Path
		{
			get { return m_Path; }
			set
			{
				m_Path = value;
				// E.g. "C:\Apps" becomes "C:\Apps\" and "C:\Apps\" is kept; an empty string
				// becomes "\".
				if (value != null && !value.EndsWith("\\", StringComparison.InvariantCulture))
				{
					m_Path += "\\";
				}
			}
		}
        public string FullPath { get; set; }

		private string m_Label;
		public string Label
		{
			// E.g. Name "notepad.exe" with no label set gives "notepad".
			get { return m_Label ?? System.IO.Path.GetFileNameWithoutExtension(Name); }
			set { m_Label = value; }
		}

		#region Object Overrides

		public BrowsingItem()
		{
		}

        public BrowsingItem(string name, string path, string label, string fullPath)
		{
            Name = name;
            Path = path;
            Label = label;
		    FullPath = fullPath;
		}

		public override string ToString()
		{
			return ToString(0);
		}

		/// <summary>
		/// Indents with one tab per depth level and relies on Path's trailing backslash so that
		/// Path + Name forms a full path, followed by CRLF.
		/// </summary>
		public virtual string ToString(int depth)
		{
			string tabs = "";

			for (int i = 0; i < depth; i++)
			{
				tabs += "\t";
			}
			return tabs +
				Path + Name + "\r\n";
		}
		#endregion
	}
}
