/*
 * Two answer results; AddSmartphonePayload reports its failures with NOk.
 */
#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Communication
{
    public enum AnswerResult
    {
        Ok,
        NOk
    }
}
#pragma warning restore 1591
