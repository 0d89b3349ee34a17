/*
 * A read-only view of an SMS account: credentials, sender, provider, a maximum SMS count and an
 * optional domain, plus an event that carries the account. Dispose is declared directly rather
 * than through IDisposable, so a using statement cannot be used with this type.
 */
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;
using System;

namespace Cylerio.ASE.DataModel.Sms
{
    public interface ISmsAccount : IId_Alias_Object
    {
        string Name { get; }
        ProviderType Provider { get; }

        string Parameters { get; }

        string Password { get; }

        string UserName { get; }

        string From { get; }

        int MaximumNumberOfSms { get; }
        
        int? DomainId { get; }

        event EventHandler<ItemChangedEventArgs<ISmsAccount>> SmsAccountFinishedEvent;

        void Dispose();
    }
}
