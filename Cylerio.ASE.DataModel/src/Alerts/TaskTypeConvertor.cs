/*
 * Converts TaskType values to the text tags "Primary" and "Backup" and back; an unlisted enum
 * value gives null.
 */
using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class TaskTypeConvertor
    {
        private const string BackupTaskTag = "Backup";
        private const string PrimaryTaskTag = "Primary";

        public static string ToString(TaskType type)
        {
            switch (type)
            {
                case TaskType.Primary:
                    return PrimaryTaskTag;
                case TaskType.Backup:
                    return BackupTaskTag;
            }
            return null;
        }

        /// <summary>
        /// Match is exact and case-sensitive; any other text, null included, throws
        /// ApplicationException.
        /// </summary>
        public static TaskType ToEnum(string type)
        {
            switch (type)
            {
                case PrimaryTaskTag:
                    return TaskType.Primary;
                case BackupTaskTag:
                    return TaskType.Backup;
            }
            throw new ApplicationException(type + " is not valid.");
        }
    }
}
