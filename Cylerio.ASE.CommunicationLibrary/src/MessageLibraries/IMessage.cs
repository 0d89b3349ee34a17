/*
 * Declares the identifiers that every message carries.
 */
namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public interface IMessage
    {
        string ServerId { get; set; }

        string MessageId { get; set; }
    }
}
