/*
 * Holds redundancy tuning values (retry counts, intervals, timeouts, queue size, an alert delay
 * and contact details) together with a set of backup servers and a rotating current-server index.
 * Each numeric setter replaces out-of-range input with its default, so stored counts and intervals
 * stay at least 1 and DelayStartingAlert stays within 0 to 3600. SerializeObject writes each
 * scalar as a child of a RedundancySettings element. DeSerializeObject reads the values back by
 * element name through the same setters, so the clamping also applies on load.
 * GetCurrentActiveBackupServer and SetInactiveBackupServer share a static index, which every
 * instance in the process uses.
 */
namespace Cylerio.ASE.DataModel.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using Cylerio.CommonLibrary.Logging;

    /// <summary>
    /// Gives XmlSerializer the type name RedundancySettingsBase, while SerializeObject writes its
    /// own element named RedundancySettings.
    /// </summary>
    [XmlType("RedundancySettingsBase")]
    public class RedundancySettings
    {
        /// <summary>
        /// The writer and the reader's switch both use this one constant, so the two stay in step.
        /// </summary>
        const string DelayStartingAlertTag = "DelayStartingAlert";

        /// <summary>
        /// Empty by default; an empty value is written as an empty element and, having no text
        /// node, leaves the default in place on reading.
        /// </summary>
        private string _emailAddress = "";
        private string _phoneNumber = "";
        /// <summary>
        /// A null alias is written as an empty element, which produces no text node on reading, so
        /// the alias stays null.
        /// </summary>
        private int? _smsAccountAlias;
        private int? _smtpServerAlias;

        /// <summary>
        /// These defaults of 3 also serve as the fallback values that the setters use for input
        /// below 1.
        /// </summary>
        private int _maxNumberOfTriesCheckResponse = 3;
        private int _maxNumberOfTriesCheckTaskStatus = 3;
        private int _maxNumberOfTriesCheckRows = 3;
        private int _maxNumberOfTriesBeforeTakeOver = 3;

        /// <summary>
        /// These defaults of 1000 are also the setters' fallback values; the backup-server interval
        /// and the answer timeout fall back to 60000 and the queue size to 500.
        /// </summary>
        private int _timeIntervalCheckResponse = 1000;
        private int _timeIntervalCheckTaskStatus = 1000;
        private int _timeIntervalCheckRows = 1000;
        private int _timeIntervalBeforeTakeOver = 1000;
        private int _timeIntervalCheckBackupServers = 60000;
        private int _activeOutputQueueSize = 500;
        private int _answerTimeOut = 60000;
        /// <summary>
        /// Only the keys and the count are read by members here; the int values are never read in
        /// this class.
        /// </summary>
        private Dictionary<AseServer, int> _aseBackupServers;
        private int _delayStartingAlert;

        /// <summary>
        /// Static, so advancing the index through any instance moves it for every instance.
        /// </summary>
        private static int _currentBackupServer;

        public RedundancySettings()
        {
            // Creating the dictionary here gives Count and ElementAt a valid collection from the
            // start.
            _aseBackupServers = new Dictionary<AseServer, int>();
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { _phoneNumber = value; }
        }

        public int? SmsAccountAlias
        {
            get { return _smsAccountAlias; }
            set { _smsAccountAlias = value; }
        }

        public int? SmtpServerAlias
        {
            get { return _smtpServerAlias; }
            set { _smtpServerAlias = value; }
        }

        /// <summary>
        /// Backed by _maxNumberOfTriesBeforeTakeOver. Setting the current value is a no-op; setting
        /// 0 or -2 stores 3.
        /// </summary>
        public int MaxNumberOfTriesCheckMainResponse
        {
            get { return _maxNumberOfTriesBeforeTakeOver; }
            set
            {
                if (_maxNumberOfTriesBeforeTakeOver != value)
                {
                    _maxNumberOfTriesBeforeTakeOver = value;

                    if (_maxNumberOfTriesBeforeTakeOver < 1)
                        _maxNumberOfTriesBeforeTakeOver = 3;
                }
            }
        }

        /// <summary>
        /// Backed by _maxNumberOfTriesCheckResponse; input below 1 becomes 3.
        /// </summary>
        public int MaxNumberOfTriesCheckBackupResponse
        {
            get { return _maxNumberOfTriesCheckResponse; }
            set
            {
                if (_maxNumberOfTriesCheckResponse != value)
                {
                    _maxNumberOfTriesCheckResponse = value;

                    if (_maxNumberOfTriesCheckResponse < 1)
                        _maxNumberOfTriesCheckResponse = 3;
                }
            }
        }

        /// <summary>
        /// Applies the same rule with an early return: an unchanged value returns at once, and
        /// input below 1 becomes 3.
        /// </summary>
        public int MaxNumberOfTriesCheckRows
        {
            get { return _maxNumberOfTriesCheckRows; }
            set
            {
                if (_maxNumberOfTriesCheckRows == value)
                    return;

                _maxNumberOfTriesCheckRows = value;

                if (_maxNumberOfTriesCheckRows < 1)
                    _maxNumberOfTriesCheckRows = 3;
            }
        }

        /// <summary>
        /// Input below 1 becomes 3.
        /// </summary>
        public int MaxNumberOfTriesCheckTaskStatus
        {
            get { return _maxNumberOfTriesCheckTaskStatus; }
            set
            {
                if (_maxNumberOfTriesCheckTaskStatus != value)
                {
                    _maxNumberOfTriesCheckTaskStatus = value;

                    if (_maxNumberOfTriesCheckTaskStatus < 1)
                        _maxNumberOfTriesCheckTaskStatus = 3;
                }
            }
        }

        /// <summary>
        /// Backed by _timeIntervalBeforeTakeOver; input below 1, such as 0, becomes 1000.
        /// </summary>
        public int TimeIntervalCheckMainResponse
        {
            get { return _timeIntervalBeforeTakeOver; }
            set
            {
                if (_timeIntervalBeforeTakeOver != value)
                {
                    _timeIntervalBeforeTakeOver = value;

                    if (_timeIntervalBeforeTakeOver < 1)
                        _timeIntervalBeforeTakeOver = 1000;
                }
            }
        }

        /// <summary>
        /// Backed by _timeIntervalCheckResponse; input below 1 becomes 1000.
        /// </summary>
        public int TimeIntervalCheckBackupResponse
        {
            get { return _timeIntervalCheckResponse; }
            set
            {
                if (_timeIntervalCheckResponse != value)
                {
                    _timeIntervalCheckResponse = value;

                    if (_timeIntervalCheckResponse < 1)
                        _timeIntervalCheckResponse = 1000;
                }
            }
        }

        public int TimeIntervalCheckTaskStatus
        {
            get { return _timeIntervalCheckTaskStatus; }
            set
            {
                if (_timeIntervalCheckTaskStatus != value)
                {
                    _timeIntervalCheckTaskStatus = value;

                    if (_timeIntervalCheckTaskStatus < 1)
                        _timeIntervalCheckTaskStatus = 1000;
                }
            }
        }

        public int TimeIntervalCheckRows
        {
            get { return _timeIntervalCheckRows; }
            set
            {
                if (_timeIntervalCheckRows != value)
                {
                    _timeIntervalCheckRows = value;

                    if (_timeIntervalCheckRows < 1)
                        _timeIntervalCheckRows = 1000;
                }
            }
        }

        /// <summary>
        /// Input below 1 falls back to 60000, not 1000.
        /// </summary>
        public int TimeIntervalCheckBackupServers
        {
            get { return _timeIntervalCheckBackupServers; }
            set
            {
                if (_timeIntervalCheckBackupServers != value)
                {
                    _timeIntervalCheckBackupServers = value;

                    if (_timeIntervalCheckBackupServers < 1)
                        _timeIntervalCheckBackupServers = 60000;
                }
            }
        }

        /// <summary>
        /// Input below 1 becomes 60000.
        /// </summary>
        public int AnswerTimeOut
        {
            get { return _answerTimeOut; }
            set
            {
                if (_answerTimeOut != value)
                {
                    _answerTimeOut = value;

                    if (_answerTimeOut < 1)
                        _answerTimeOut = 60000;
                }
            }
        }

        /// <summary>
        /// Input below 1 becomes 500.
        /// </summary>
        public int ActiveOutputQueueSize
        {
            get { return _activeOutputQueueSize; }
            set
            {
                if (_activeOutputQueueSize != value)
                {
                    _activeOutputQueueSize = value;

                    if (_activeOutputQueueSize < 1)
                        _activeOutputQueueSize = 500;
                }
            }
        }

        /// <summary>
        /// Not written by XmlSerializer or by SerializeObject. The setter copies the entries into a
        /// new dictionary, so later changes to the caller's dictionary do not show here. The getter
        /// returns the live dictionary.
        /// </summary>
        [XmlIgnore]
        public Dictionary<AseServer, int> AseBackupServers
        {
            get { return _aseBackupServers; }
            set { _aseBackupServers = new Dictionary<AseServer, int>(value); }
        }

        /// <summary>
        /// Clamped to the range 0 to 3600, and 0 is allowed here, unlike in the other numeric
        /// settings: -5 stores 0 and 4000 stores 3600.
        /// </summary>
        public int DelayStartingAlert
        {
            get { return _delayStartingAlert; }
            set
            {
                if ( _delayStartingAlert != value )
                {
                    _delayStartingAlert = value;

                    if ( _delayStartingAlert < 0 )
                        _delayStartingAlert = 0;

                    if ( _delayStartingAlert > 3600 )
                        _delayStartingAlert = 3600;
                }
            }
        }

        /// <summary>
        /// Locks the dictionary, as SetInactiveBackupServer does, so the check does not interleave
        /// with an index advance through that method.
        /// </summary>
        public bool HasBackupServers()
        {
            lock (_aseBackupServers)
            {
                return _aseBackupServers != null && _aseBackupServers.Count > 0;
            }
        }

        /// <summary>
        /// Returns the key at the shared index, in the dictionary's enumeration order. If the index
        /// is past the end, for example at 2 after the set has shrunk to two servers, it is reset
        /// to 0 and the first key is returned.
        /// </summary>
        public AseServer GetCurrentActiveBackupServer()
        {
            if (_currentBackupServer < _aseBackupServers.Count)
            {
                return _aseBackupServers.ElementAt(_currentBackupServer).Key;
            }
            
            _currentBackupServer = 0;

            return _aseBackupServers.ElementAt(_currentBackupServer).Key;
        }

        /// <summary>
        /// Advances the shared index and wraps it to 0. With three servers, index 2 becomes 3 and
        /// then 0, so repeated calls cycle through every server.
        /// </summary>
        public void SetInactiveBackupServer()
        {
            lock (_aseBackupServers)
            {
                _currentBackupServer++;

                if (_currentBackupServer >= _aseBackupServers.Count)
                {
                    _currentBackupServer = 0;
                }
            }
        }

        /// <summary>
        /// Writes the elements in a fixed order; the reader matches them by name, so their order
        /// does not matter on reading.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("RedundancySettings");
                xmlWriter.WriteElementString("EmailAddress", EmailAddress);
                xmlWriter.WriteElementString("PhoneNumber", PhoneNumber);
                // Nullable ToString turns a null alias into an empty string.
                xmlWriter.WriteElementString("SmsAccountAlias", SmsAccountAlias.ToString());
                xmlWriter.WriteElementString("SmtpServerAlias", SmtpServerAlias.ToString());
                xmlWriter.WriteElementString("MaxNumberOfTriesCheckMainResponse", MaxNumberOfTriesCheckMainResponse.ToString());
                xmlWriter.WriteElementString("MaxNumberOfTriesCheckBackupResponse", MaxNumberOfTriesCheckBackupResponse.ToString());
                xmlWriter.WriteElementString("MaxNumberOfTriesCheckRows", MaxNumberOfTriesCheckRows.ToString());
                xmlWriter.WriteElementString("MaxNumberOfTriesCheckTaskStatus", MaxNumberOfTriesCheckTaskStatus.ToString());
                xmlWriter.WriteElementString("TimeIntervalCheckMainResponse", TimeIntervalCheckMainResponse.ToString());
                xmlWriter.WriteElementString("TimeIntervalCheckBackupResponse", TimeIntervalCheckBackupResponse.ToString());
                xmlWriter.WriteElementString("TimeIntervalCheckTaskStatus", TimeIntervalCheckTaskStatus.ToString());
                xmlWriter.WriteElementString("TimeIntervalCheckRows", TimeIntervalCheckRows.ToString());
                xmlWriter.WriteElementString("TimeIntervalCheckBackupServers", TimeIntervalCheckBackupServers.ToString());
                xmlWriter.WriteElementString("AnswerTimeOut", AnswerTimeOut.ToString());
                xmlWriter.WriteElementString("ActiveOutputQueueSize", ActiveOutputQueueSize.ToString());
                xmlWriter.WriteElementString(DelayStartingAlertTag, DelayStartingAlert.ToString());
                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Starts from a default instance and walks every node. Each element start records its
        /// name, and the text or CDATA node that follows is routed to the setter of that name.
        /// Unknown names and elements without text leave the defaults in place.
        /// </summary>
        public static RedundancySettings DeSerializeObject(XmlReader xmlReader)
        {
            try
            {
                if (xmlReader != null)
                {
                    RedundancySettings settings = new RedundancySettings();
                    string currentElement = string.Empty;

                    while (xmlReader.Read())
                    {
                        try
                        {
                            switch (xmlReader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    // Records the name only; the value arrives in the text node
                                    // that follows.
                                    currentElement = xmlReader.Name;
                                    break;

                                case XmlNodeType.Text:
                                case XmlNodeType.CDATA:
                                {
                                    switch (currentElement)
                                    {
                                        case "EmailAddress":
                                            settings.EmailAddress = xmlReader.Value;
                                            break;
                                        case "PhoneNumber":
                                            settings.PhoneNumber = xmlReader.Value;
                                            break;
                                        case "SmsAccountAlias":
                                            // int.Parse throws on text that is not an integer; the
                                            // inner catch logs this, so only this field keeps its
                                            // previous value.
                                            settings.SmsAccountAlias = int.Parse(xmlReader.Value);
                                            break;
                                        case "SmtpServerAlias":
                                            settings.SmtpServerAlias = int.Parse(xmlReader.Value);
                                            break;
                                        case "MaxNumberOfTriesCheckMainResponse":
                                            settings.MaxNumberOfTriesCheckMainResponse = int.Parse(xmlReader.Value);
                                            break;
                                        case "MaxNumberOfTriesCheckBackupResponse":
                                            settings.MaxNumberOfTriesCheckBackupResponse = int.Parse(xmlReader.Value);
                                            break;
                                        case "MaxNumberOfTriesCheckRows":
                                            settings.MaxNumberOfTriesCheckRows = int.Parse(xmlReader.Value);
                                            break;
                                        case "MaxNumberOfTriesCheckTaskStatus":
                                            settings.MaxNumberOfTriesCheckTaskStatus = int.Parse(xmlReader.Value);
                                            break;
                                        case "TimeIntervalCheckMainResponse":
                                            settings.TimeIntervalCheckMainResponse = int.Parse(xmlReader.Value);
                                            break;
                                        case "TimeIntervalCheckBackupResponse":
                                            settings.TimeIntervalCheckBackupResponse = int.Parse(xmlReader.Value);
                                            break;
                                        case "TimeIntervalCheckTaskStatus":
                                            settings.TimeIntervalCheckTaskStatus = int.Parse(xmlReader.Value);
                                            break;
                                        case "TimeIntervalCheckRows":
                                            settings.TimeIntervalCheckRows = int.Parse(xmlReader.Value);
                                            break;
                                        case "TimeIntervalCheckBackupServers":
                                            settings.TimeIntervalCheckBackupServers = int.Parse(xmlReader.Value);
                                            break;
                                        case "AnswerTimeOut":
                                            settings.AnswerTimeOut = int.Parse(xmlReader.Value);
                                            break;
                                        case "ActiveOutputQueueSize":
                                            settings.ActiveOutputQueueSize = int.Parse(xmlReader.Value);
                                            break;
                                        // Matches on the same constant the writer uses.
                                        case DelayStartingAlertTag:
                                            settings.DelayStartingAlert = int.Parse(xmlReader.Value);
                                            break;
                                    }
                                    break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Logs the failure and carries on with the next node, so one bad value
                            // does not lose the rest.
                            Logger.LogException(ex);
                        }
                    }

                    // Returned even when some values failed to parse; those values keep their
                    // defaults.
                    return settings;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            // Reached when the reader is null, or when Read itself throws, since Read sits outside
            // the inner handler.
            return null;
        }

        /// <summary>
        /// Copies each scalar through its setter; the values are already within range, so clamping
        /// does not change them.
        /// </summary>
        public RedundancySettings Clone()
        {
            var result = new RedundancySettings
                         {
                             EmailAddress = _emailAddress,
                             PhoneNumber = _phoneNumber,
                             SmsAccountAlias = _smsAccountAlias,
                             SmtpServerAlias = _smtpServerAlias,
                             MaxNumberOfTriesCheckMainResponse = _maxNumberOfTriesBeforeTakeOver,
                             MaxNumberOfTriesCheckBackupResponse = _maxNumberOfTriesCheckResponse,
                             MaxNumberOfTriesCheckRows = _maxNumberOfTriesCheckRows,
                             MaxNumberOfTriesCheckTaskStatus = _maxNumberOfTriesCheckTaskStatus,
                             TimeIntervalCheckMainResponse = _timeIntervalBeforeTakeOver,
                             TimeIntervalCheckBackupResponse = _timeIntervalCheckResponse,
                             TimeIntervalCheckTaskStatus = _timeIntervalCheckTaskStatus,
                             TimeIntervalCheckRows = _timeIntervalCheckRows,
                             TimeIntervalCheckBackupServers = _timeIntervalCheckBackupServers,
                             AnswerTimeOut = _answerTimeOut,
                             ActiveOutputQueueSize = _activeOutputQueueSize,
                             DelayStartingAlert = DelayStartingAlert
                         };
            return result;
        }
    }
}
