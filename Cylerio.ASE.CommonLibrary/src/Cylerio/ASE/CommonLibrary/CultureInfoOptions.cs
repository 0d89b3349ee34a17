/*
 * Enumerates culture choices: four match CultureInfo's static culture properties, and six name
 * English or Dutch cultures.
 */
namespace Cylerio.ASE.CommonLibrary
{
    public enum CultureInfoOptions
    {
        CurrentCulture,
        CurrentUICulture,
        InstalledUICulture,
        InvariantCulture,
        en,
        en_GB,
        en_US,
        nl,
        nl_BE,
        nl_NL
    }
}
