// The global namespace ExcelSerializer, which the table files name in `using ExcelSerializer;` beside
// Gravity.ExcelSerializer; it holds nothing of its own.
namespace ExcelSerializer
{
}
