/*
 * Error contract with a kind, a short message and a full message, plus IsSameKind and MergeError
 * to compare and combine errors.
 */
namespace Cylerio.ASE.DataModel.Errors
{
    public interface IError
    {
        string Id { get; set; }
        string Kind { get; }
        string Message { get; }
        string FullMessage { get; }
        bool IsSameKind(IError error);
        void MergeError(IError error);
    }
}
