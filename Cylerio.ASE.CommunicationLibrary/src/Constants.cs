/*
 * Holds a process-wide switch that logs the XML text of sent and received messages when set.
 */
namespace Cylerio.ASE.CommunicationLibrary
{
    public class Constants
    {
        public static bool LogXmlMessages;
    }
}
