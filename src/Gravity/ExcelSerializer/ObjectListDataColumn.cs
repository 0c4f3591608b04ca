// A table column holding one object (a Payment ...) per level: in JSON an array of objects, read by the
// level as its index.
namespace Gravity.ExcelSerializer
{
    public class ObjectListDataColumn<T> : ListDataColumn<T>
    {
    }
}
