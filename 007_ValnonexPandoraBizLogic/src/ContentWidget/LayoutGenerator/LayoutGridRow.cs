/*
 * A horizontal grid row that holds its cells and keeps a cursor handing them out in round-robin
 * order for placing controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
	public class LayoutGridRow : LayoutGridCell
	{
		[JsonProperty]
		private List<LayoutGridCell> SubCells;
		[JsonIgnore]
		public IEnumerable<LayoutGridCell> Cells => SubCells;
		
		/// <summary>
		/// Cursor state only; it is not written to JSON.
		/// </summary>
		[JsonIgnore]
		private int _activeCellIndex;
		
		public LayoutGridRow(LayoutGridFlex flexOption)
		{
			SubCells = new List<LayoutGridCell>();
			SetDirection(LayoutGridDirection.Horizontal);
			FlexOption = flexOption;
		}

		public LayoutGridRow() : this(LayoutGridFlex.Flex)
		{
		}

		public LayoutGridCell AddCell(LayoutGridFlex flexOption = LayoutGridFlex.Flex)
		{
			var cell = new LayoutGridCell(flexOption, LayoutGridDirection.Vertical);
			SubCells.Add(cell);
			return cell;
		}

		public void ActivateCell(int cellIndex)
		{
			// Clamps to the range 0 through Count - 1. With two cells, ActivateCell(2) sets 1, so
			// the next ActivateNextCell returns cell 0.
			_activeCellIndex = Math.Min(cellIndex < 0 ? 0 : cellIndex, SubCells.Count - 1);
		}

		public LayoutGridCell ActivateNextCell()
		{
			// Advances the cursor and wraps to 0 past the end. The row needs at least one cell,
			// since indexing an empty list throws.
			_activeCellIndex = ++_activeCellIndex >= SubCells.Count ? 0 : _activeCellIndex;
			return SubCells[_activeCellIndex];
		}
	}
}
