/*
 * Converts AseTaskStatus values to fixed text tags and back, so Running becomes "Running" and
 * "Running" becomes Running again.
 */
using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class AseTaskStatusConvertor
    {
        const string InitiateStatus = "Initiate";
        const string InitiateExtendStatus = "InitiateExtend";
        const string RunningStatus = "Running";
        const string CompleteStatus = "Complete";

        /// <summary>
        /// An enum value with no case here yields null.
        /// </summary>
        public static string ToString(AseTaskStatus type)
        {
            switch (type)
            {
                case AseTaskStatus.Complete:
                    return CompleteStatus;
                case AseTaskStatus.Initiate:
                    return InitiateStatus;
                case AseTaskStatus.InitiateExtend:
                    return InitiateExtendStatus;
                case AseTaskStatus.Running:
                    return RunningStatus;
            }
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "running" or null matches no case and throws
        /// ApplicationException, for example with the message "running is not valid.".
        /// </summary>
        public static AseTaskStatus ToEnum(string type)
        {
            switch (type)
            {
                case CompleteStatus:
                    return AseTaskStatus.Complete;
                case InitiateStatus:
                    return AseTaskStatus.Initiate;
                case InitiateExtendStatus:
                    return AseTaskStatus.InitiateExtend;
                case RunningStatus:
                    return AseTaskStatus.Running;
            }
            throw new ApplicationException(type + " is not valid.");
        }
    }
}
