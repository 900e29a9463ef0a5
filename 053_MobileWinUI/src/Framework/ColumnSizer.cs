/*
 * Scales a set of nominal column widths so that, in proportion, they share a given actual total
 * width. Columns are added with AddColumn, which returns each one's index. GetColumnSize computes
 * all the scaled widths on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mobile.WinUI.Framework
{
    /// <summary>
    /// used to automatically resize list view columns based on percantage; assume the control supports "fill" docking
    /// needs the actual total size of the control when instantiated
    /// </summary>
    public class ColumnSizer
    {
        int _expectedTotalSize = 0;
        int _actualTotalSize = 0;
        /// <summary>
        /// _sizes keeps the nominal widths and _resizedSizes caches the scaled ones. The cache is
        /// rebuilt whenever its count differs from _sizes, so adding a column after a read forces a
        /// recalculation.
        /// </summary>
        List<int> _sizes = new List<int>();
        List<int> _resizedSizes = new List<int>();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="actualTotalSize"></param>
        public ColumnSizer(int actualTotalSize)
        {
            _actualTotalSize = actualTotalSize;
        }

        /// <summary>
        /// add a column
        /// </summary>
        /// <param name="size"></param>
        public int AddColumn(int size)
        {
            _expectedTotalSize += size;
            _sizes.Add(size);
            // The index of the column just added: 0 for the first, 1 for the second.
            return _sizes.Count -1;

        }

        /// <summary>
        /// return a column size
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetColumnSize(int index)
        {
            if (_resizedSizes.Count != _sizes.Count)
            {
                CalculateSizes();
            }

            // An index outside the added columns makes the list indexer throw.
            return _resizedSizes[index];
        }

        /// <summary>
        /// calculate the resized column sizes
        /// </summary>
        private void CalculateSizes()
        {
            _resizedSizes.Clear();
            for (int i = 0; i < _sizes.Count; i++)
            {
                // Each width is its share of the nominal total times the actual total: nominal 100
                // and 300 over an actual 200 give 0.25*200=50 and 0.75*200=150. Convert.ToInt32
                // rounds halves to even, so three nominal 1s over 100 give 33 each and the widths
                // can sum to less than the actual total.
                double percentTotal = Convert.ToDouble(_sizes[i]) / Convert.ToDouble(_expectedTotalSize);
                int size = Convert.ToInt32(percentTotal * _actualTotalSize);

                _resizedSizes.Add(size);
            }
        }
    }
}
