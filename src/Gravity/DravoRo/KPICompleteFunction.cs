/*
 * Names a completion test: Never (0, the default), the comparisons Less to NotEqual (1 to 6), and
 * Always (7).
 */
namespace Gravity.DravoRo
{
    public enum KPICompleteFunction
    {
        Never,
        Less,
        LessEqual,
        Greater,
        GreaterEqual,
        Equal,
        NotEqual,
        Always
    }
}
