/*
 * Three possible outcomes of a first-run report: none, success, warnings.
 */
namespace LANLANIA
{
    public enum ReportFirstRunResult
    { 
        None,
        Success,
        Warnings
    }
}
