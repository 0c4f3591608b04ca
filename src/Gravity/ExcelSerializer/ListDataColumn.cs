// A table column holding one value per level: in JSON a plain array, read by the level as its index.
using System.Collections.Generic;

namespace Gravity.ExcelSerializer
{
    public class ListDataColumn<T> : List<T>, IDataColumn<T>
    {
        public T GetValue(long row)
        {
            return this[(int)row];
        }
    }
}
