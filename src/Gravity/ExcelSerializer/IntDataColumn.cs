// A DataColumn of whole numbers (an upgrade cost ...).
namespace Gravity.ExcelSerializer
{
    public class IntDataColumn : DataColumn<int>
    {
    }
}
