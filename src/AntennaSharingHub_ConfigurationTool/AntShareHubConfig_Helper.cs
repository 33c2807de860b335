/*
 * UI helpers of the views: text with <b>..<\b>, <u>..<\u>, <bu>..<\bu> markup into a TextBlock
 * (NordeVan's markup rules), and sorted insertion into a bound collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using NordeVan;

namespace AntennaSharingHub_ConfigurationTool
{
    public static class AntShareHubConfig_Helper
    {
        public static void UpdateTextBlockTextWithStylesFromMarkupString(TextBlock textBlock, string markupStr)
        {
            TextBlock styled = NGCRDataHelper.GetTextBlockTextWithStyles(markupStr);
            var inlines = styled.Inlines.ToList();
            styled.Inlines.Clear();
            textBlock.Inlines.Clear();
            textBlock.Inlines.AddRange(inlines);
        }

        /// <summary>
        /// Inserts the item before the first one that compares greater, so equal items keep their order.
        /// </summary>
        public static void InsertSorted<T>(this ObservableCollection<T> collection, T item, Comparison<T> comparison)
        {
            int index = 0;
            while (index < collection.Count && comparison(collection[index], item) <= 0)
                index++;
            collection.Insert(index, item);
        }
    }
}
