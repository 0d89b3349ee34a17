/*
 * An email job whose items are IEmail recipients and which carries the MailMessage to be sent.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Interfaces;
using System.Net.Mail;

namespace Cylerio.ASE.DataModel.Emails
{
	public class EmailJob : DataObject.Job<IEmail>
	{
		#region Fields
		private readonly MailMessage mailMessage;
		#endregion

		#region Properties
		public MailMessage MailMessage
		{
			get
			{
				return mailMessage;
			}
		}
		#endregion

		#region Constructors
		public EmailJob(MailMessage message, int id, IEnumerable<IEmail> emailList, int maxNumOfTries)
			: base(id, emailList, maxNumOfTries)
		{
			mailMessage = message;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// After the base job records the successes, removes each successful address from every
		/// error already collected, so that errors list only addresses that still failed.
		/// </summary>
		public override void AddSuccessfulItems(IList<IEmail> items)
		{
			base.AddSuccessfulItems(items);

			foreach (EmailError error in errorList)
			{
				foreach (var address in items)
				{
					if (error.AddressList.Contains(address.EmailAddress))
					{
						error.AddressList.Remove(address.EmailAddress);
					}
				}
			}
		}
		#endregion
	}
}
