/*
 * Merges customization diffs, given as JSON strings, into a base layout or data model extension.
 * The diffs are parsed and applied in sequence order onto the parsed original. The ToOriginal
 * methods return the fully merged object as JSON. The Diffs methods compare the merged result with
 * a separate parse of the original and return one diff that replaces the whole sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ContentWidget.DataModelExtensionDiff;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget.Layout;


namespace Valnonex.Pandora.BizLogic.ContentWidget
{
    internal static class MergeCustomizationsHelper
    {
        private static LayoutItem ApplyLayoutDiffs(string serializedOriginal, IEnumerable<string> serializedDiffs)
        {
            IEnumerable<DiffLayoutInfo> diffLayoutInfos =
                serializedDiffs.Select(d => d.FromJson<DiffLayoutInfo>());
            var originalItem = serializedOriginal.FromJson<LayoutItem>();
            return diffLayoutInfos.Aggregate(originalItem, LayoutDiffMerge.ApplyDiff);
        }

        /// <summary>
        /// An empty diff array returns null instead of an empty diff. Example: diffs d1 and d2 are
        /// applied as ApplyDiff(ApplyDiff(original, d1), d2), and the single diff returned covers
        /// both.
        /// </summary>
        public static string MergeLayoutDiffs(string serializedOriginal,
            string[] serializedDiffs)
        {
            if (serializedDiffs.Length == 0)
            {
                return null;
            }

            var originalItem = serializedOriginal.FromJson<LayoutItem>();
            var newLayout = ApplyLayoutDiffs(serializedOriginal, serializedDiffs);
            var calculator = new LayoutDiffCalculator();
            var diffItem = calculator.CalculateDiff(originalItem, newLayout);
            return diffItem.ToJson();
        }

        /// <summary>
        /// With no diffs, the original is parsed and serialized again without changes.
        /// </summary>
        public static string MergeLayoutToOriginal(string serializedOriginal, IEnumerable<string> serializedDiffs)
        {
            var newLayout = ApplyLayoutDiffs(serializedOriginal, serializedDiffs);
            return newLayout.ToJson();
        }

        private static DataModelExtension ApplyDataModelDiffs(string serializedOriginal,
            IEnumerable<string> serializedDiffs)
        {
            var originalDataModel = serializedOriginal.FromJson<DataModelExtension>();
            var merge = new DataModelExtensionMerge();
            var diffsInfos = serializedDiffs.Select(d => d.FromJson<DiffDataModelExtentionInfo>());
            DataModelExtension newDataModel = diffsInfos.Aggregate(originalDataModel,
                (current, diff) => merge.ApplyDiff(current, diff));
            return newDataModel;
        }

        /// <summary>
        /// Follows the same pattern as MergeLayoutDiffs for the data model extension: null for an
        /// empty array, otherwise one combined diff.
        /// </summary>
        public static string MergeDataModelDiffs(string serializedOriginal,
            string[] serializedDiffs)
        {
            if (serializedDiffs.Length == 0)
            {
                return null;
            }

            var originalDataModel = serializedOriginal.FromJson<DataModelExtension>();
            var newDataModel = ApplyDataModelDiffs(serializedOriginal, serializedDiffs);
            var calculator = new DataModelExtensionDiffCalculator();
            var diffDataModel = calculator.CalculateDiff(originalDataModel, newDataModel);
            return diffDataModel.ToJson();
        }

        public static string MergeDataModelToOriginal(string serializedOriginal, IEnumerable<string> serializedDiffs)
        {
            var newDataModel = ApplyDataModelDiffs(serializedOriginal, serializedDiffs);
            return newDataModel.ToJson();
        }
    }
}
