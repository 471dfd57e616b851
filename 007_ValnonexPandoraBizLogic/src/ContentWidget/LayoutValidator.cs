/*
 * Checks that a layout tree has a shape that can be compared, and throws a PandoraException with a
 * distinct code at the first rule that is broken. ValidateLayout checks the root type and its
 * direct children, then the columns inside rows, then the widget links and tab containers found in
 * LayoutDecomposer's map of the layout. Tab containers and nested Rows containers go back through
 * ValidateLayout, so each sub-layout is held to the same rules as the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;

namespace Valnonex.Pandora.BizLogic.ContentWidget
{
	public static class LayoutValidator
	{
		/// <summary>
		/// Allowed nesting, from the top: root, then Row (or LandingPageRow), then Column or Rows,
		/// then widget link, reporting, tabs or custom control; tabs hold Rows or PathContainer. A
		/// null Items list ends validation after the root type check, and an empty one passes every
		/// Any check.
		/// </summary>
		public static void ValidateLayout(LayoutItem layout)
		{
			// Five container types may be a root; any other type, such as a lone row or column, is
			// rejected before its children are examined.
			if ((((LayoutItemType)layout.Type != LayoutItemType.PDRLayoutContainerTypeRows) && ((LayoutItemType)layout.Type != LayoutItemType.PDRLayoutContainerTypeSupportGeneratorContainer)) && ((LayoutItemType)layout.Type != LayoutItemType.PDRLayoutContainerTypePathContainer) && ((LayoutItemType)layout.Type != LayoutItemType.PDRLayoutContainerTypeWizard) && (LayoutItemType)layout.Type != LayoutItemType.PDRLayoutContainerTypeLandingPageRows)
			{
				throw new PandoraException("InvalidRootContainerType", "Layouts comparison is not possible. Invalid root container type");
			}
			if (layout.Items != null)
			{
				if ((LayoutItemType)layout.Type == LayoutItemType.PDRLayoutContainerTypeRows && layout.Items.Any(row => (LayoutItemType)row.Type != LayoutItemType.PDRLayoutContainerTypeRow))
				{
					throw new PandoraException("RootContainerShouldContainOnlyRows", "Layouts comparison is not possible. Root container should contain only rows");
				}
				if ((LayoutItemType)layout.Type == LayoutItemType.PDRLayoutContainerTypeLandingPageRows && layout.Items.Any(row => (LayoutItemType)row.Type != LayoutItemType.PDRLayoutContainerTypeLandingPageRow))
				{
					throw new PandoraException("LaindingPageRootContainerShouldContainOnlyDashboardItems", "Layouts comparison is not possible. Lainding page root container should contain only dashboard items");
				}
				// Only Row children with items go on to the column checks, so under roots such as
				// Wizard, children of other types are not checked by the row and column rules.
				List<LayoutItem> rowsContainers = layout.Items.Where(row => (LayoutItemType)row.Type == LayoutItemType.PDRLayoutContainerTypeRow && row.Items != null).ToList();
				if (rowsContainers.Any(row => row.Items.Any(container => (LayoutItemType)container.Type != LayoutItemType.PDRLayoutContainerTypeColumn && (LayoutItemType)container.Type != LayoutItemType.PDRLayoutContainerTypeRows)))
				{
					throw new PandoraException("RowsShouldContainOnlyContainers", "Layouts comparison is not possible. Rows should contain only containers");
				}
				IEnumerable<LayoutItem> nestedContainers = rowsContainers.Where(row => row.Items != null).SelectMany(row => row.Items.Where(container => (LayoutItemType)container.Type == LayoutItemType.PDRLayoutContainerTypeColumn));
				if (nestedContainers.Any(container => container.Items != null && container.Items.Any(item => (LayoutItemType)item.Type != LayoutItemType.PDRLayoutTypeWidgetLink && (LayoutItemType)item.Type != LayoutItemType.PDRLayoutTypeReporting && (LayoutItemType)item.Type != LayoutItemType.PDRLayoutContainerTypeTabs && (LayoutItemType)item.Type != LayoutItemType.PDRLayoutTypeCustomControl)))
				{
					throw new PandoraException("InvalidContainerItems", "Layouts comparison is not possible. Containers should contain only controls or tabulated containers");
				}
				// The widget link and tab checks run over every element in the map
				// LayoutDecomposer returns, not only over column children.
				Dictionary<Guid, LayoutElementInfo> elementsNested = LayoutDecomposer.DecomposeLayout(layout);
				// A widget link may have a null or zero-length Items array; one or more children
				// throws.
				if (elementsNested.Values.Any(item => (LayoutItemType)item.Item.Type == LayoutItemType.PDRLayoutTypeWidgetLink && item.Item.Items != null && item.Item.Items.Length != 0))
				{
					throw new PandoraException("ControlsShouldNotContainNestedElements", "Layouts comparison is not possible. Controls should not contain nested elements");
				}
				foreach (var tabContainer in elementsNested.Values.Where(item => (LayoutItemType)item.Item.Type == LayoutItemType.PDRLayoutContainerTypeTabs).Select(i => i.Item))
				{
					ValidateTabContainer(tabContainer);
				}
				// Example: for root Rows, then Row, then [Column, Rows], the inner Rows is passed
				// back to ValidateLayout as a root, so its own children must again be rows.
				IEnumerable<LayoutItem> nestedRowContainers = rowsContainers.Where(row => row.Items != null).SelectMany(row => row.Items.Where(container => (LayoutItemType)container.Type == LayoutItemType.PDRLayoutContainerTypeRows));
				List<LayoutItem> items = nestedRowContainers.ToList();
				foreach (var item in items)
				{
					ValidateLayout(item);
				}
			}
		}

		/// <summary>
		/// Children of a tab must be Rows or PathContainer, and ValidateLayout accepts both as
		/// roots, so each tab's content is validated as a layout of its own.
		/// </summary>
		private static void ValidateTabContainer(LayoutItem layout)
		{
			if (layout.Items == null)
			{
				return;
			}

			if (layout.Items.Any(c => (LayoutItemType)c.Type != LayoutItemType.PDRLayoutContainerTypeRows && (LayoutItemType)c.Type != LayoutItemType.PDRLayoutContainerTypePathContainer))
			{
				throw new PandoraException("TabulatedContainerContainsInvalidItems", "Layouts comparison is not possible. Tabulated container contains invalid items");
			}

			foreach (var item in layout.Items)
			{
				ValidateLayout(item);
			}
		}
	}
}
