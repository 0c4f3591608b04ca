/*
 * A typed column read one value at a time by long row index.
 */
namespace Gravity
{
    public interface IDataColumn<T>
    {
        T GetValue(long row);
    }
}
