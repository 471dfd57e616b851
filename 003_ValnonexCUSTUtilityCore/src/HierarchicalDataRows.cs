/*
 * Turns the rows of a DataTable into HierarchicalData nodes and hands the flat node list to
 * HierarchicalData<DataRow>.Build, passing the optional sort comparison through unchanged. Each
 * node takes its key, parent key and name from the given columns and carries the row itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Reflection;


namespace Valnonex.CUSTUtility.Core
{
	using DataRowList = List<HierarchicalData<DataRow>>;

	public static class HierarchicalDataRows
	{
		public static DataRowList Build(string keyColumn, string parentKeyColumn, string nameColumn, DataTable table, StringComparison? sortByNameColumn = null)
		{
			DataRowList nodes = new DataRowList();

			// A null or row-less table skips the column check and builds from an empty node list.
			if (table != null && table.Rows.Count > 0)
			{
				if (!table.Columns.Contains(keyColumn) || !table.Columns.Contains(parentKeyColumn)
					|| !table.Columns.Contains(nameColumn))
					throw new InvalidFilterCriteriaException(
						$"Table '{table.TableName}' does not contain all these columns: '{keyColumn}', '{parentKeyColumn}', '{nameColumn}'.");

				foreach (DataRow row in table.Rows)
				{
					nodes.Add(new HierarchicalData<DataRow>(
						row.GetString(keyColumn), 
						row.GetString(parentKeyColumn), 
						row.GetString(nameColumn), 
						row));
				}
			}

			return HierarchicalData<DataRow>.Build(nodes, sortByNameColumn);
		}
	}
}
