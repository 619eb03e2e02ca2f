using System.Data;
using System.Data.Common;

namespace Lorsalia.Utilities.Generic
{
	/// <summary>
	/// Gives access to the adapter's fill of a table from an open reader.
	/// </summary>
	public class CustomDataAdapter : DbDataAdapter
	{
		public int FillFromReader(DataTable dataTable, IDataReader dataReader)
		{
			return Fill(dataTable, dataReader);
		}
	}
}
