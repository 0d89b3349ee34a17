/*
 * Contract for a manager bound to one alert id that can start a new alert, an existing alert from
 * a task and area list, or a backup task.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;

namespace Cylerio.ASE.ServerCode.Redundancy
{
	public interface IAlertManager
	{
		int AlertId { get; }
		void Dispose();
		event EventHandler AlertManagerIsFinished;

		void StartExistingAlert(ASETask aseTask, List<ExtendedAreaInfo> extendedAreaInfos);

		void StartBackupTask();

		void StartNewAlert();
	}
}
