/*
 * Program type values; All is declared first, so it is the default.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public enum ProgramType
    {
        All,
        AS,
        MS,
        MS_AS,
        Mobile_web
    }
}
