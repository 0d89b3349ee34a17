/*
 * Lowercase parameter kinds bounds, language, region and components; documentation warnings are
 * suppressed.
 */
#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public enum ParameterType
    {
        bounds,
        language,
        region,
        components
    }
}
#pragma warning restore 1591
