/*
 * Routes email jobs to a shared pool of SMTP servers keyed by Id. A server the pool has not seen
 * before is added and subscribed to its finished event, and servers are disposed and dropped once
 * they are idle. A counter raised and lowered through SetRemovalFlag holds off removal: idle
 * servers, those with JobCount 0, are removed only when the counter returns to zero, and the
 * finished-event handler removes a server only while the counter is zero. Every pool change
 * happens under syncObject.
 */
using System;
using System.Collections.Generic;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.EventArgs;

namespace Cylerio.ASE.DataModel.Emails
{
	public class MassEmailManager
	{
		#region Fields
		private readonly List<ISmtpServer> smtpServerList;
		private int _count;

		private readonly object syncObject = new object();
		#endregion

		#region Constructors
		public MassEmailManager()
		{
			smtpServerList = new List<ISmtpServer>();
		}
		#endregion

		#region Public methods
		public void Dispose()
		{
		}

		public void AddEmailJob(EmailJob job, List<SmtpServer> smtpServers)
		{
			if (job == null)
			{
				return;
			}

			// With no servers, the job gets an error and is forced done, so it is not left
			// waiting.
			if ((smtpServers == null) || (smtpServers.Count == 0))
			{
				job.AddError(new Error(job.Id.ToString(), "SmtpServer", "SmtpServers Not Found"), false);
				job.ForceJobDone();
				return;
			}

			lock (syncObject)
			{
				try
				{
					foreach (var serv in smtpServers)
					{
						SmtpServer currentSmtpServer = null;

						// Matches by Id, so when a server with that Id is already pooled, the
						// pooled instance gets the job instead of the one passed in.
						foreach (SmtpServer server in smtpServerList)
						{
							if (server.Id == serv.Id)
							{
								currentSmtpServer = server;
							}
						}
						if (currentSmtpServer == null)
						{
							AddSmtpServer(serv);
							currentSmtpServer = serv;
						}
						// The job is queued on every listed server, so a single job can be spread
						// over several servers.
						currentSmtpServer.AddJobToList(job);
					}
				}
				catch (Exception exception)
				{
					Logger.LogException(exception);
				}
			}
		}

		public void SetRemovalFlag(bool flag)
		{
			lock (syncObject)
			{
				try
				{
					if (flag)
					{
						// For example, true, true, false leaves the count at 1 and removes
						// nothing; a second false brings it to 0 and removes the idle servers.
						_count++;
					}
					else
					{
						_count--;
						if (_count == 0)
						{
							// Idle servers are gathered first because RemoveSmtpServer changes
							// smtpServerList, which cannot change while a foreach walks over it.
							IList<ISmtpServer> tempSmtpServerList = new List<ISmtpServer>();
							foreach (SmtpServer smtpServer in smtpServerList)
							{
								if (smtpServer.JobCount == 0)
								{
									tempSmtpServerList.Add(smtpServer as ISmtpServer);
								}
							}
							foreach (ISmtpServer smtpServer in tempSmtpServerList)
							{
								RemoveSmtpServer(smtpServer);
							}
						}
					}
				}
				catch (Exception exception)
				{
					Logger.LogException(exception);
				}
			}
		}
		#endregion

		#region Private Methods
		private void AddSmtpServer(ISmtpServer smtpServer)
		{
			smtpServerList.Add(smtpServer);
			smtpServer.SmtpServerFinishedEvent += HandleSmtpServerFinishedEvent;
		}

		private void RemoveSmtpServer(ISmtpServer smtpServer)
		{
			smtpServerList.Remove(smtpServer);
			// Unsubscribes before disposing, so a disposed server no longer calls back into this
			// manager.
			smtpServer.SmtpServerFinishedEvent -= HandleSmtpServerFinishedEvent;
			smtpServer.Dispose();
		}

		private void HandleSmtpServerFinishedEvent(object sender, ItemChangedEventArgs<ISmtpServer> args)
		{
			var currentSmtpServer = args.Item as SmtpServer;
			if (currentSmtpServer == null)
			{
				return;
			}

			lock (syncObject)
			{
				// While a SetRemovalFlag(true) is outstanding, the count is above zero and the
				// finished server stays in the pool.
				if ((_count == 0) && (currentSmtpServer.JobCount == 0))
				{
					RemoveSmtpServer(currentSmtpServer);
				}
			}
		}
		#endregion
	}
}
