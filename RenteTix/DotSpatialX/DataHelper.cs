/*
 * Helpers for classifying data-table columns: collecting distinct cell values, splitting a numeric
 * span into equal-width classes, and testing a column's .NET type. The table overload of Classify
 * scans a column for its non-null minimum and maximum and passes them to the numeric overload.
 * That overload returns Range objects whose bounds are rounded to three decimals.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RenteTix.DotSpatialX
{
    /// <summary>
    /// Consecutive ranges from Classify share a bound: the Max of one range equals the Min of the
    /// next.
    /// </summary>
    class Range
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }

    static class DataHelper
    {
        public static IEnumerable<object> GetUniqueValues(this DataTable table, string field)
        {
            int index = table.Columns.IndexOf(field);
            HashSet<object> results = new HashSet<object>();
            foreach (DataRow row in table.Rows)
            {
                var value = row[index];
                // Null, DBNull and empty-text cells all collapse into the single placeholder
                // "[NULL]".
                if (value == null || value is DBNull || value.ToString() == string.Empty) value = "[NULL]";
                if (!results.Contains(value))
                    results.Add(value);
            }
            return results.ToArray();
        }

        public static IEnumerable<Range> Classify(double min, double max, int classes)
        {
            // When the span is smaller than the class count, the count drops to the difference of
            // the rounded ends. With min 0, max 3.5 and 5 classes, Convert.ToInt32(3.5) rounds to
            // 4, giving 4 classes of width 0.875.
            if (max - min < classes)
                classes = Convert.ToInt32(max) - Convert.ToInt32(min);
            if (classes == 0) classes = 1;
            Range[] ranges = new Range[classes];
            double distance = (max - min) / classes;
            for (int i = 0; i < classes; i++)
            {
                // min is advanced inside the initializer, so each range starts where the previous
                // one ended.
                ranges[i] = new Range { Min = Math.Round(min, 3), Max = Math.Round(min = min + distance, 3) };
            }
            // The last Max is reset to max so that error accumulated by the repeated additions
            // cannot leave the top bound short of max.
            ranges[classes - 1].Max = Math.Round(max, 3);
            return ranges;
        }

        public static IEnumerable<Range> Classify(DataTable table, string field, int classes)
        {
            // Null cells are passed over. A table with no values gives one class at 0.
            double min = Double.MaxValue, max = Double.MinValue;
            int index = table.Columns.IndexOf(field);
            foreach (DataRow row in table.Rows)
            {
                if (row.IsNull(index))
                    continue;
                double v = Convert.ToDouble(row[index]);
                if (min > v) min = v;
                if (max < v) max = v;
            }
            // min can exceed max only when no row was read, because both keep their starting
            // extremes.
            if (min > max) min = max = 0;
            return Classify(min, max, classes);
        }

        /// <summary>
        /// Char, Boolean and DateTime columns pass none of the three type checks.
        /// </summary>
        public static bool IsRealNumberColumn(DataColumn column)
        {
            return
                column.DataType == typeof(Single) ||
                column.DataType == typeof(Double) ||
                column.DataType == typeof(Decimal);
        }

        public static bool IsStringColumn(DataColumn column)
        {
            return
                column.DataType == typeof(string);
        }

        public static bool IsIntegerNumberColumn(DataColumn column)
        {
            return
                column.DataType == typeof(Byte) ||
                column.DataType == typeof(SByte) ||
                column.DataType == typeof(Int16) ||
                column.DataType == typeof(UInt16) ||
                column.DataType == typeof(Int32) ||
                column.DataType == typeof(UInt32) ||
                column.DataType == typeof(Int64) ||
                column.DataType == typeof(UInt64);
        }

      
    }
}
