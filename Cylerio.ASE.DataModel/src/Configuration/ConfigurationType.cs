/*
 * Configuration scope values All and File; All is the default.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    public enum ConfigurationType
    {
        All,
        File
    }
}
