/*
 * Plain data record of one task: its own id, the id of its alert, a server name and connection
 * text, whether it is a primary or backup task, and its current status.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public class ASETask
    {
        public int AlertId { get; set; }
        public int Id { get; set; }
        public string ServerName { get; set; }
        public string Connection { get; set; }
        public TaskType Task { get; set; }
        public AseTaskStatus Status { get; set; }

        public ASETask(int id, int alertId, string serverName, string connection, TaskType task, AseTaskStatus status)
        {
            Id = id;
            AlertId = alertId;
            ServerName = serverName;
            Connection = connection;
            Task = task;
            Status = status;
        }
    }
}
