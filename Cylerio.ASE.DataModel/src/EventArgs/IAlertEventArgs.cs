/*
 * Carries one IAlert to event handlers through a read-only Alert property set at construction.
 */
using System;
using Cylerio.ASE.DataModel.Alerts;

namespace Cylerio.ASE.DataModel.EventArgs
{
    public class IAlertEventArgs : System.EventArgs
    {
        private readonly IAlert alert;

        public IAlertEventArgs(IAlert alert)
        {
            this.alert = alert;
        }

        public IAlert Alert
        {
            get { return alert; }
        }
    }
}
