// A DataColumn of real numbers (a growth value ...).
namespace Gravity.ExcelSerializer
{
    public class FloatDataColumn : DataColumn<float>
    {
    }
}
