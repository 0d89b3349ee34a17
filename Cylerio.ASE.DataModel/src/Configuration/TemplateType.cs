/*
 * Template kinds Email and Sms, with missing-XML-comment warnings suppressed.
 */
#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Configuration
{
    public enum TemplateType
    {
        Email,
        Sms
    }
}
#pragma warning restore 1591
