/*
 * Defines the action name strings, and Actions returns all ten of them.
 */
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.RabbitQueue
{
    public class QueueActions
    {
        #region Actions
        /// <summary>
        /// A new list is built on every access, so a caller that changes it affects no other
        /// caller. A new constant must also be added here to appear in the list.
        /// </summary>
        public static List<string> Actions
        {
            get
            {
                return new List<string>
                {
                    Smartphone_UpdateGisAction,
                    Smartphone_CreateAction,
                    Smartphone_DeleteAction,
                    Smartphone_LocationListAction,
                    Smartphone_AddToGroup,
                    Smartphone_RemoveFromGroup,
                    Sms_Create,
                    Sms_Delete,
                    Email_Create,
                    Email_Delete
                };
            }
        }

        /// <summary>
        /// These are constants, so their values are compiled into the code that uses them and
        /// callers must be rebuilt when a value changes. They can also serve as switch case labels.
        /// </summary>
        public const string Smartphone_UpdateGisAction = "Smartphone_UpdateGis";
        public const string Smartphone_CreateAction = "Smartphone_Create";
        public const string Smartphone_DeleteAction = "Smartphone_Delete";
        public const string Smartphone_LocationListAction = "Smartphone_LocationList";
        public const string Smartphone_AddToGroup = "Smartphone_AddToGroup";
        public const string Smartphone_RemoveFromGroup = "Smartphone_RemoveFromGroup";

        public const string Sms_Create = "Sms_Create";
        public const string Sms_Delete = "Sms_Delete";

        public const string Email_Create = "Email_Create";
        public const string Email_Delete = "Email_Delete";
        #endregion
    }
}
