/*
 * Names how a KPI value is updated: Add (0, the default), Overwrite (1) or OverTop (2).
 */
namespace Gravity.DravoRo
{
    public enum KPIValueOperation
    {
        Add,
        Overwrite,
        OverTop
    }
}
