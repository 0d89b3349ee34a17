/*
 * Holds connection details, a queue name, a JSON mapping and a list of queue rules.
 * MappingDictionary parses Mapping anew on each read, so changes to the returned dictionary are
 * not kept. Clone gives the copy its own rule list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Newtonsoft.Json;

namespace Cylerio.ASE.DataModel.Configuration
{
    public class QueueSettings
    {
        public string HostName { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string QueueName { get; set; }

        public string Mapping { get; set; }

        /// <summary>
        /// Mapping must be a JSON object of string values: {"a":"b"} yields one entry mapping a to
        /// b, and malformed JSON makes this getter throw. XmlIgnore keeps XmlSerializer from
        /// writing the parsed copy.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> MappingDictionary =>
            JsonConvert.DeserializeObject<Dictionary<string, string>>(Mapping);

        public List<QueueRule> QueueRules { get; set; }

        /// <summary>
        /// Copies HostName, Port, UserName, Password, QueueName, Mapping and a clone of each queue rule. QueueRules must not be null.
        /// </summary>
        public QueueSettings Clone()
        {
            var retval = new QueueSettings()
            {
                HostName = this.HostName,
                Port = this.Port,
                UserName = this.UserName,
                Password = this.Password,
                QueueName = this.QueueName,
                Mapping = this.Mapping,
                QueueRules = new List<QueueRule>()
            };
            // The new list means adding or removing rules on the clone leaves the original's list
            // untouched.
            foreach (QueueRule queueRule in this.QueueRules)
            {
                retval.QueueRules.Add(queueRule.Clone());
            }
            return retval;
        }
    }
}
