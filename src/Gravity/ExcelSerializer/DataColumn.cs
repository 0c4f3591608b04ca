// A table column of values that hold over ranges of rows: in JSON an object from each range's first row
// to its value ({"0": "Gold", "10": "Diamond"}); a row reads the value of the last range starting at or
// before it, and a row before the first range reads the default.
using System.Collections.Generic;

namespace Gravity.ExcelSerializer
{
    public class DataColumn<T> : SortedDictionary<long, T>, IDataColumn<T>
    {
        public T GetValue(long row)
        {
            T value = default(T);
            foreach (var range in this)
            {
                if (range.Key > row)
                {
                    break;
                }

                value = range.Value;
            }

            return value;
        }
    }
}
