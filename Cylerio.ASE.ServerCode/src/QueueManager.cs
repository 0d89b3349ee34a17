/*
 * Consumes JSON messages from one RabbitMQ queue and turns each into create, delete or update
 * calls for smartphones, SMS and email records through the facade. HandleMessagesFromQueue loads
 * the configuration. When no connection is open, it connects, declares a durable queue and
 * subscribes HandleMessage, which decodes each delivery as UTF-8, processes it and then
 * acknowledges it. ProcessMessage takes the first queue rule whose condition string matches the
 * message and branches on that rule's action name; ParseConditions and GetEndToken parse the
 * condition string into a tree of conditions. Message fields are read through the configured
 * mapping dictionary. Rule parameters, split by SplitParameters, can replace the group id list and
 * some field values. The settings, mapping and rules stored by the latest initialization are used
 * for all later messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.RabbitQueue;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.Emails;
using Newtonsoft.Json.Linq;


namespace Cylerio.ASE.ServerCode
{
    /// <summary>
    /// Holds at most one connection, channel and consumer at a time. A null _connection marks the
    /// manager as disconnected and is the only thing that lets InitializeRabbit open a new
    /// connection.
    /// </summary>
    public class QueueManager
    {
        #region "Declarations"

        /// <summary>
        /// Supplies the configuration and the data managers that every processed message writes
        /// through.
        /// </summary>
        private Facade _facade;
        /// <summary>
        /// Settings from the last initialization. They are compared field by field to detect
        /// connection changes and are read on every message for the rules and the tag mapping.
        /// </summary>
        private QueueSettings _queueSettings;
        /// <summary>
        /// History cap passed with each GIS update; it is refreshed on every initialization.
        /// </summary>
        private int _maxNumberOfLocationHistory;
        /// <summary>
        /// Null while disconnected; Disconnect sets it back to null so that the next initialization
        /// reconnects.
        /// </summary>
        private IConnection _connection;
        /// <summary>
        /// Channel the consumer runs on; HandleMessage acknowledges deliveries through it.
        /// </summary>
        private IModel _channel;
        private EventingBasicConsumer _consumer;
        #endregion

        #region "Structors"

        /// <summary>
        /// Only stores the facade; no connection is opened until HandleMessagesFromQueue is called.
        /// </summary>
        public QueueManager(Facade facade)
        {
            this._facade = facade;
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Each call re-reads the configuration. An open connection with unchanged connection
        /// settings is kept, so repeated calls reconnect only after a settings change or after a
        /// failure has cleared the connection.
        /// </summary>
        public void HandleMessagesFromQueue()
        {

            this.InitializeRabbit();
        }

        /// <summary>
        /// Detaches the handler, disposes the connection and nulls _connection. _channel and
        /// _consumer keep their old references until the next connect replaces them. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if(_consumer != null)
                {
                    // Unsubscribing first keeps HandleMessage from being raised for deliveries
                    // that arrive while the connection is being closed.
                    _consumer.Received -= HandleMessage;
                }

                if(_connection != null)
                {
                    _connection.Dispose();
                    _connection = null;
                }
            }
            catch(Exception e)
            {
                Logger.LogException(e);
            }
        }
        

        /// <summary>
        /// Refreshes the settings and connects if needed. A failure anywhere is logged and followed
        /// by Disconnect, so a half-built connection is not kept and the next call starts over.
        /// </summary>
        private void InitializeRabbit()
        {
            try
            {
                var configurationSettings = _facade.GetConfigurationSettings(ConfigurationType.All);
                if(this._queueSettings != null)
                {
                    // A change in host, password, port, queue name or user name drops the current
                    // connection. Changes to other settings, such as rules or mapping, take effect
                    // through the assignment below without reconnecting.
                    if(_queueSettings.HostName != configurationSettings.QueueSettings.HostName ||
                        _queueSettings.Password != configurationSettings.QueueSettings.Password ||
                        _queueSettings.Port != configurationSettings.QueueSettings.Port ||
                        _queueSettings.QueueName != configurationSettings.QueueSettings.QueueName ||
                        _queueSettings.UserName != configurationSettings.QueueSettings.UserName)
                    {
                        this.Disconnect();
                    }
                }

                // Replaced even when the connection is kept, so new rules and mappings apply from
                // the next message onward.
                this._queueSettings = configurationSettings.QueueSettings;
                this._maxNumberOfLocationHistory = configurationSettings.SmartphoneConfigSettings.MaxNumberOfLocationHistory;

                // A blank host name leaves the manager disconnected without raising an error.
                if(this._connection == null &&
                        !String.IsNullOrWhiteSpace(_queueSettings.HostName))
                {
                    Logger.LogInformation("");

                    // Configure RabbitMQ-connection
                    var factory = new ConnectionFactory();
                    factory.HostName = _queueSettings.HostName;
                    factory.UserName = _queueSettings.UserName;
                    factory.Password = _queueSettings.Password;
                    // A port of zero or less leaves the client library's default port in place.
                    if(_queueSettings.Port > 0)
                    {
                        factory.Port = this._queueSettings.Port;
                    }
                    factory.VirtualHost = @"/";
                    
                    // Create RabbitMQ instance
                    this._connection = factory.CreateConnection();
                    this._channel = _connection.CreateModel();

                    // Configure RabbitMQ queue
                    // RabbitMQ programmed for only one connection without exchange!!!
                    this._channel.QueueDeclare(queue: _queueSettings.QueueName,
                                               durable: true,
                                               exclusive: false,
                                               autoDelete: false,
                                               arguments: null);

                    // Configure consumer in RabbitMQ and start consuming messages
                    this._consumer = new EventingBasicConsumer(_channel);
                    this._consumer.Received += HandleMessage;
                    // autoAck is false, so each delivery stays unacknowledged until HandleMessage
                    // calls BasicAck.
                    this._channel.BasicConsume(_queueSettings.QueueName, false, _consumer);


                }
            }
            catch(Exception e)
            {
                Logger.LogException(e);
                // Clearing the connection here makes the next call to HandleMessagesFromQueue
                // retry from scratch.
                this.Disconnect();
            }
        }


        /// <summary>
        /// Runs for each delivery on the consumer. The body is decoded as UTF-8 text and handed to
        /// ProcessMessage.
        /// </summary>
        private void HandleMessage(object sender, BasicDeliverEventArgs args)
        {
            try
            {
                var body = args.Body;
                string message = Encoding.UTF8.GetString(body.ToArray());

                // Handle message
                this.ProcessMessage(message);
            }
            catch(Exception e)
            {
                // Failures in parsing or processing are only logged. The finally block still
                // acknowledges the delivery, so the broker removes the message instead of
                // redelivering it.
                Logger.LogException(e);
            }
            finally
            {
                // Acknowledge the handling of the message
                this._channel.BasicAck(args.DeliveryTag, false);
            }
        }


        /// <summary>
        /// Parses the JSON, finds the first matching rule and runs the branch for its action. A
        /// message that matches no rule, or whose action matches no branch, is ignored. Parse and
        /// conversion errors propagate to HandleMessage.
        /// </summary>
        private void ProcessMessage(string message)
        {
            JObject jsonObject = JObject.Parse(message);
            // Every logical tag read below must be a key in this mapping, because GetStringValue
            // uses the dictionary indexer.
            Dictionary<string, string> mappingDictionary = this._queueSettings.MappingDictionary;

            // Get matching QueueRule
            QueueRule queueRule = this.GetMatchingQueueRule(jsonObject);

            // Action names are compared after lowering both sides, so "smartphone_create" and
            // "Smartphone_Create" choose the same branch.
            if(queueRule != null)
            {
                
                // Process queueRule
                if(queueRule.Action.ToLower() == "Smartphone_Create".ToLower())
                {
                    // Builds a smartphone from message fields and then lets the rule parameters
                    // override the group list, radius and Edpr before it is stored.
                    var smartphone = new Smartphone();
                    List<int> groupIdList = new List<int>();

                    smartphone.Description = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.DescriptionTag);
                    smartphone.UniqueIdentifier = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.UniqueidentifierTag);
                    smartphone.DeviceId = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.DeviceidTag);
                    smartphone.DeviceName = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.DevicenameTag);
                    smartphone.AppId = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.AppidTag);
                    smartphone.AppVersion = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.AppversionTag);
                    smartphone.CountryCode = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.CountryTag);
                    smartphone.LanguageCode = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.LanguageTag);
                    smartphone.PushId = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.PushidTag);
                    smartphone.Edpr = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.EdprTag);

                    // Kind keeps its default value when the message has no kind value or a blank
                    // one.
                    string stringValue = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.KindTag);
                    if(!String.IsNullOrWhiteSpace(stringValue))
                    {
                        smartphone.Kind = SmartphoneKindConvertor.ToEnum(stringValue);
                    }

                    stringValue = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.LocationdatetimeTag);
                    if(!String.IsNullOrWhiteSpace(stringValue))
                    {
                        // Parsed with the invariant culture, so the server's locale does not
                        // change how the value is read. An unparsable value throws and the message
                        // is dropped.
                        smartphone.LocationDateTime = DateTime.Parse(stringValue, CultureInfo.InvariantCulture);
                    }

                    smartphone.Latitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LatitudeTag);
                    smartphone.Longitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LongitudeTag);
                    smartphone.Radius = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.RadiusTag);

                    string smartphoneAppName = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.SmartphoneappuniquenameTag);
                    smartphone.SmartphoneAppName = smartphoneAppName;

                    // The same list object is assigned here and filled afterwards. Both helpers
                    // add to it or clear it in place, so the smartphone ends up with the final
                    // group ids.
                    smartphone.GroupIdList = groupIdList;

                    this.GetGroupIdListFromJsonObject(jsonObject, mappingDictionary, ref groupIdList);

                    Dictionary<string, string> parameterDictionary = this.SplitParameters(queueRule.Parameters);
                    // A group-list rule parameter replaces the ids read from the message. With
                    // "3,4" in the message and "7" in the parameter, the list becomes [7]; without
                    // the parameter, [3,4] remains.
                    this.GetGroupIdListFromParameters(parameterDictionary, ref groupIdList);

                    // Override with parameters
                    foreach(KeyValuePair<string, string> parameter in parameterDictionary)
                    {
                        // Rule parameters override the values read from the message, but only when
                        // the parameter is non-blank.
                        if(parameter.Key.ToLower() == QueueConstants.RadiusTag)
                        {
                            if(!String.IsNullOrWhiteSpace(parameter.Value))
                            {
                                // The invariant culture treats a dot as the decimal separator, so
                                // "12.5" yields 12.5.
                                smartphone.Radius = double.Parse(parameter.Value, CultureInfo.InvariantCulture);
                            }
                        }
                        else if(parameter.Key.ToLower() == QueueConstants.EdprTag)
                        {
                            if(!String.IsNullOrWhiteSpace(parameter.Value))
                            {
                                smartphone.Edpr = parameter.Value;
                            }
                        }
                    }

                    // Create Smartphone in DB
                    this._facade.AddSmartphoneToGroups(smartphone, smartphoneAppName, groupIdList);
                }

                else if(queueRule.Action.ToLower() == "Smartphone_Delete".ToLower())
                {
                    // Deletion is skipped when the message carries no non-blank unique identifier.
                    string uniqueIdentifier = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.UniqueidentifierTag);
                    if(!String.IsNullOrWhiteSpace(uniqueIdentifier))
                    {
                        this._facade.DeleteSmartphone(uniqueIdentifier);
                    }
                }

                else if(queueRule.Action.ToLower() == "Smartphone_UpdateGis".ToLower())
                {
                    string uniqueIdentifier = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.UniqueidentifierTag);
                    double? latitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LatitudeTag);
                    double? longitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LongitudeTag);

                    // The identifier and both coordinates are all required; if any is missing, the
                    // message is ignored.
                    if(!String.IsNullOrWhiteSpace(uniqueIdentifier) && latitude != null && longitude != null)
                    {
                        // The timestamp is the server's local time at processing, not a time taken
                        // from the message. The configured history cap is passed along.
                        this._facade.GlobalDataManager.SmartphoneDataManager.UpdateSmartphoneGisInformation(uniqueIdentifier,
                                                                                                                (double)latitude,
                                                                                                                (double)longitude,
                                                                                                                DateTime.Now,
                                                                                                                this._maxNumberOfLocationHistory);
                    }
                }
                else if(queueRule.Action.ToLower() == "Smartphone_LocationList".ToLower())
                {
                    // Replaces the stored GIS locations of one smartphone with the list of
                    // locations in the message.
                    string uniqueIdentifier = GetStringValue(jsonObject, mappingDictionary, QueueConstants.UniqueidentifierTag);
                    if(String.IsNullOrWhiteSpace(uniqueIdentifier))
                    {
                        return;
                    }

                    // When several smartphones share the identifier, only the Id of the first one
                    // returned is used below.
                    var smartphone = this._facade.GlobalDataManager.SmartphoneDataManager.GetSmartphoneListByUniqueIdentifier(uniqueIdentifier);
                    if(smartphone == null || smartphone.Count == 0)
                    {
                        return;
                    }

                    // The radius comes only from the rule parameter, never from the message, and
                    // is shared by every location. It stays null when the parameter is absent or
                    // blank.
                    double? radius = null;

                    foreach(KeyValuePair<string, string> parameter in this.SplitParameters(queueRule.Parameters))
                    {
                        if(parameter.Key.ToLower() == QueueConstants.RadiusTag)
                        {
                            string stringValue = parameter.Value;
                            if(!String.IsNullOrWhiteSpace(stringValue))
                            {
                                radius = Double.Parse(stringValue, CultureInfo.InvariantCulture);
                            }
                        }
                    }

                    {
                        var gisList = new List<GisInformationObject>();

                        JToken jsonValue;
                        // Looked up under the constant tag directly, not through the mapping
                        // dictionary.
                        if(jsonObject.TryGetValue(QueueConstants.LocationsTag, out jsonValue))
                        {
                            if(jsonValue is JArray)
                            {
                                foreach(JToken locationValue in (JArray)jsonValue)
                                {
                                    // Each array element must be a JSON object carrying both
                                    // coordinates. Otherwise the cast or the nullable-to-double
                                    // conversion below throws and the whole message is dropped.
                                    JObject locationObject = (JObject)locationValue;

                                    // Fields inside each location are read through the same
                                    // mapping as top-level fields.
                                    double? latitude = this.GetDouble(locationObject, mappingDictionary, QueueConstants.LatitudeTag);
                                    double? longitude = this.GetDouble(locationObject, mappingDictionary, QueueConstants.LongitudeTag);
                                    string name = GetStringValue(locationObject, mappingDictionary, QueueConstants.NameTag);

                                    var gisInformationObject = new GisInformationObject((double)latitude, (double)longitude, radius, name);
                                    gisInformationObject.KindId = smartphone[0].Id;
                                    gisInformationObject.Kind = OutputType.Smartphone;

                                    gisList.Add(gisInformationObject);
                                }
                            }
                        }

                        // Called even when no locations array was found, in which case an empty
                        // list is passed.
                        this._facade.GlobalDataManager.DataBaseManager.GisInformationTableAdapter.Update(OutputType.Smartphone,
                                                                                                            smartphone[0].Id,
                                                                                                            gisList);
                    }
                }
                else if(queueRule.Action.ToLower() == "Smartphone_AddToGroup".ToLower() ||
                        queueRule.Action.ToLower() == "Smartphone_RemoveFromGroup".ToLower())
                {
                    // Shares one branch for adding and removing; the group ids are collected the
                    // same way and only the final call differs.
                    var groupIdList = new List<int>();
                    string uniqueIdentifier = GetStringValue(jsonObject, mappingDictionary, QueueConstants.UniqueidentifierTag);
                    this.GetGroupIdListFromJsonObject(jsonObject, mappingDictionary, ref groupIdList);

                    Dictionary<string, string> parameterDictionary = this.SplitParameters(queueRule.Parameters);
                    this.GetGroupIdListFromParameters(parameterDictionary, ref groupIdList);

                    // Nothing happens without a unique identifier. An empty group list is still
                    // passed on to the data manager.
                    if(!String.IsNullOrWhiteSpace(uniqueIdentifier))
                    {
                        if(queueRule.Action.ToLower() == "Smartphone_AddToGroup".ToLower())
                        {
                            this._facade.GlobalDataManager.SmartphoneDataManager.AddSmartphoneToGroups(groupIdList,
                                                                                                                uniqueIdentifier);
                        }
                        else
                        {
                            this._facade.GlobalDataManager.SmartphoneDataManager.RemoveSmartphoneFromGroups(groupIdList,
                                                                                                                uniqueIdentifier);
                        }
                    }
                }

                else if(queueRule.Action.ToLower() == "Sms_Create".ToLower())
                {
                    // Builds one SMS record from the message and stores it once per resolved group
                    // id.
                    var groupIdList = new List<int>();
                    var sms = new Sms();

                    sms.PhoneNumber = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.PhoneNumberTag);
                    sms.Description = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.DescriptionTag);
                    sms.CountryCode = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.CountryTag);
                    sms.LanguageCode = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.LanguageTag);
                    sms.Latitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LatitudeTag);
                    sms.Longitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LongitudeTag);
                    sms.Radius = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.RadiusTag);
                    sms.Edpr = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.EdprTag);

                    this.GetGroupIdListFromJsonObject(jsonObject, mappingDictionary, ref groupIdList);

                    Dictionary<string, string> parameterDictionary = this.SplitParameters(queueRule.Parameters);
                    this.GetGroupIdListFromParameters(parameterDictionary, ref groupIdList);

                    // Override with parameters
                    foreach(KeyValuePair<string, string> parameter in parameterDictionary)
                    {
                        if(parameter.Key.ToLower() == QueueConstants.EdprTag)
                        {
                            if(!String.IsNullOrWhiteSpace(parameter.Value))
                            {
                                sms.Edpr = parameter.Value;
                            }
                        }
                    }
                    // Create SMS for each group in DB
                    foreach(int groupId in groupIdList)
                    {
                        // The same Sms object is reused and only GroupId changes between calls, so
                        // every group gets identical values. An empty group list stores nothing.
                        sms.GroupId = groupId;
                        this._facade.GlobalDataManager.SmsDataManager.UpdateOrCreateSms(sms);
                    }
                }

                else if(queueRule.Action.ToLower() == "Sms_Delete".ToLower())
                {
                    var groupIdList = new List<int>();
                    // The phone number is passed on as read, even when it is null or blank.
                    string phoneNumber = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.PhoneNumberTag);
                    this.GetGroupIdListFromJsonObject(jsonObject, mappingDictionary, ref groupIdList);

                    Dictionary<string, string> parameterDictionary = this.SplitParameters(queueRule.Parameters);
                    this.GetGroupIdListFromParameters(parameterDictionary, ref groupIdList);

                    // Delete SMS by phone number for all groups in DB
                    this._facade.GlobalDataManager.SmsDataManager.DeleteSmsByGroupIdAndPhoneNumber(groupIdList, phoneNumber);
                }

                else if(queueRule.Action.ToLower() == "Email_Create".ToLower())
                {
                    // Mirrors Sms_Create: builds one email record and stores it once per resolved
                    // group id, after an Edpr parameter override.
                    var groupIdList = new List<int>();
                    var email = new Email();
                    
                    email.EmailAddress = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.EmailAddressTag);
                    email.Description = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.DescriptionTag);
                    email.CountryCode = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.CountryTag);
                    email.LanguageCode = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.LanguageTag);
                    email.Latitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LatitudeTag);
                    email.Longitude = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.LongitudeTag);
                    email.Radius = this.GetDouble(jsonObject, mappingDictionary, QueueConstants.RadiusTag);
                    email.Edpr = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.EdprTag);

                    this.GetGroupIdListFromJsonObject(jsonObject, mappingDictionary, ref groupIdList);

                    Dictionary<string, string> parameterDictionary = this.SplitParameters(queueRule.Parameters);
                    this.GetGroupIdListFromParameters(parameterDictionary, ref groupIdList);

                    // Override with parameters
                    foreach(KeyValuePair<string, string> parameter in parameterDictionary)
                    {
                        if (parameter.Key.ToLower() == QueueConstants.EdprTag)
                        {
                            if(!String.IsNullOrWhiteSpace(parameter.Value))
                            {
                                email.Edpr = parameter.Value;
                            }
                        }
                    }

                    // Create EMAIL for each group in DB
                    foreach(int groupId in groupIdList)
                    {
                        // The same Email object is reused and only GroupId changes per call. An
                        // empty group list stores nothing.
                        email.GroupId = groupId;
                        this._facade.GlobalDataManager.EmailDataManager.UpdateOrCreateEmail(email);
                    }
                }

                else if(queueRule.Action.ToLower() == "Email_Delete".ToLower())
                {
                    var groupIdList = new List<int>();
                    // The email address is passed on as read, even when it is null or blank.
                    string emailAddress = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.EmailAddressTag);
                    this.GetGroupIdListFromJsonObject(jsonObject, mappingDictionary, ref groupIdList);

                    Dictionary<string, string> parameterDictionary = this.SplitParameters(queueRule.Parameters);
                    this.GetGroupIdListFromParameters(parameterDictionary, ref groupIdList);

                    // Delete EMAIL by email address for all groups in DB
                    this._facade.GlobalDataManager.EmailDataManager.DeleteEmailByGroupIdsAndEmailAddress(groupIdList, 
                                                                                                        emailAddress);

                }
            }
        }
        

        /// <summary>
        /// Checks the configured rules in list order and returns the first whose conditions hold
        /// for the message, or null when none do.
        /// </summary>
        private QueueRule GetMatchingQueueRule(JObject jsonObject)
        {
            foreach(QueueRule queueRule in this._queueSettings.QueueRules)
            {
                // The condition string is parsed again for every message and every rule. A rule
                // whose conditions parse to null can never match.
                ICondition conditions = this.ParseConditions(queueRule.Conditions);
                if(conditions != null)
                {
                    // Process conditions
                    conditions.ProcessResult(jsonObject);

                    // Check if queueRule really matches
                    if(conditions.Result)
                    {
                        return queueRule;
                    }
                }
            }

            return null;
        }

        
        /// <summary>
        /// Turns a string such as radius=50;edpr="x" into {radius: 50, edpr: x}. Values lose
        /// surrounding double quotes, and keys keep their case and spaces.
        /// </summary>
        private Dictionary<string, string> SplitParameters(string parameters)
        {
            var result = new Dictionary<string, string>();

            var parameterList = parameters.Split(';');
            foreach(string parameter in parameterList)
            {
                var strings = parameter.Split('=');
                if(strings.Length == 2)
                {
                    // A piece without exactly one '=' is skipped, so a value that itself contains
                    // '=' is lost. A repeated key keeps its last value.
                    result[strings[0]] = strings[1].Trim('\"');
                }
            }

            return result;
        }


        private Dictionary<string, string> SplitConditions(string conditions)
        {
            var result = new Dictionary<string, string>();

            while(true)
            {
                int depth = 0;
                int index1 = conditions.IndexOf('(');

                if(index1 < 0)
                {
                    break;
                }

                int index2 = conditions.IndexOfAny(new char[] { '(', ')' }, index1 + 1);
                if(index2 >= 0)
                {
                    if(conditions[index2] == '(')
                    {
                        depth++;
                    }
                    else
                    {
                        if(depth == 0)
                        {
                            var conditionParts = conditions.Substring(index1 + 1, index2 - (index1 + 1)).Split('=');
                            if(conditionParts.Length == 2)
                            {
                                result[conditionParts[0]] = conditionParts[1].Trim('\"');
                            }
                        }
                        else
                        {
                            depth--;
                        }
                    }

                    conditions = conditions.Substring(index2 + 1);
                }
                else
                {
                    conditions = conditions.Substring(index1 + 1);
                }
            }

            return result;
        }


        /// <summary>
        /// Recursively builds a condition tree. Trace for (a="x")and(b="y"): GetEndToken returns 6,
        /// so the inner text a="x" becomes a leaf. The remainder is and(b="y"), its operator text
        /// "and" gives AND, and (b="y") becomes the second leaf. The result is a
        /// ConditionCombination of the two leaves.
        /// </summary>
        private ICondition ParseConditions(string conditions)
        {
            ICondition firstCondition = null;
            ICondition secondCondition = null;
            ConditionOperator conditionOperator;

            string subString = conditions;

            int tokenIndex;
            int index = subString.IndexOf('(');
            if(index >= 0)
            {
                // GetEndToken starts scanning at position 1, treating position 0 as the opening
                // parenthesis.
                tokenIndex = this.GetEndToken(subString);
                if(tokenIndex >= 0)
                {
                    string conditionString = subString.Substring(index + 1, tokenIndex - index - 1);
                    firstCondition = this.ParseConditions(conditionString);
                    subString = subString.Substring(tokenIndex + 1);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Text without parentheses is treated as a single name=value test. If it lacks
                // exactly one '=', control falls through and returns the still-null
                // firstCondition.
                ICondition condition = this.ParseCondition(subString);
                if(condition != null)
                {
                    return condition;
                }
            }

            // Everything before the next '(' is the operator text joining the first group to the
            // rest.
            tokenIndex = subString.IndexOf('(');
            if(tokenIndex >= 0)
            {
                string operatorString = subString.Substring(0, tokenIndex);
                conditionOperator = this.ParseConditionOperator(operatorString);
                subString = subString.Substring(tokenIndex);
            }
            else
            {
                return firstCondition;
            }

            // The remainder is parsed as one expression, so (A)or(B)and(C) nests to the right as A
            // OR (B AND C).
            secondCondition = this.ParseConditions(subString);
            if(secondCondition != null)
            {
                return new ConditionCombination(firstCondition, secondCondition, conditionOperator);
            }

            return firstCondition;
        }


        /// <summary>
        /// Splits name=value on '='. Anything other than exactly two parts yields null, and the
        /// value loses surrounding double quotes.
        /// </summary>
        private Condition ParseCondition(string conditionString)
        {
            var strings = conditionString.Split('=');
            if(strings.Length == 2)
            {
                var condition = new Condition();
                condition.Name = strings[0];
                condition.Value = strings[1].Trim('\"');
                return condition;
            }

            return null;
        }


        /// <summary>
        /// The check is case-insensitive: any operator text containing "or" gives OR, and
        /// everything else, including "and" or empty text, gives AND.
        /// </summary>
        private ConditionOperator ParseConditionOperator(string conditionString)
        {
            if(conditionString.ToLower().Contains("or"))
            {
                return ConditionOperator.OR;
            }

            return ConditionOperator.AND;
        }
        
        /// <summary>
        /// Returns the index of the ')' that closes the '(' at position 0, or -1 if it is never
        /// closed. For ((a=1)or(b=2))and(c=3), depth goes 1, 0, 1, 0, and the ')' found at depth 0
        /// is index 13.
        /// </summary>
        private int GetEndToken(string conditions)
        {
            int depth = 0;
            int foundIndex = -1;

            int index = 0;
            while(true)
            {
                index = conditions.IndexOfAny(new char[] { '(', ')' }, index + 1);

                if(index < 0)
                {
                    break;
                }

                if(conditions[index] == '(')
                {
                    depth++;
                }
                else
                {
                    if(depth == 0)
                    {
                        foundIndex = index;
                        break;
                    }
                    depth--;
                }
            }

            return foundIndex;
        }

        /// <summary>
        /// Returns null for an absent or blank value. Otherwise XmlConvert parses it in XML Schema
        /// format, with a dot as the decimal separator, and throws on non-numeric text.
        /// </summary>
        private double? GetDouble(JObject jsonObject, Dictionary<string, string> mappingDictionary, string tag)
        {
            string stringValue = this.GetStringValue(jsonObject, mappingDictionary, tag);
            double? result = null;
            if(!String.IsNullOrWhiteSpace(stringValue))
            {
                result = XmlConvert.ToDouble(stringValue);
            }
            return result;
        }

        /// <summary>
        /// Translates the logical tag through the mapping into a JSON property name, falling back
        /// to the tag itself when the mapped name is blank. The property lookup is case-sensitive,
        /// and a missing property yields null.
        /// </summary>
        private string GetStringValue(JObject jsonObject, Dictionary<string, string> mappingDictionary, string tag)
        {
            JToken jsonValue;
            string result = null;
            // Get real tag name from mapping
            string jsonTag = mappingDictionary[tag];
            // A blank mapping entry means the JSON property carries the logical tag's own name.
            if(String.IsNullOrWhiteSpace(jsonTag))
            {
                jsonTag = tag;
            }

            if(jsonObject.TryGetValue(jsonTag, out jsonValue))
            {
                result = jsonValue.Value<string>();
            }

            return result;
        }

        /// <summary>
        /// Appends the comma-separated ids found under the group-list tag to the existing list; an
        /// absent or blank value adds nothing.
        /// </summary>
        private void GetGroupIdListFromJsonObject(JObject jsonObject,
            Dictionary<string, string> mappingDictionary,
            ref List<int> groupIdList)
        {
            string phoneNumber = this.GetStringValue(jsonObject, mappingDictionary, QueueConstants.GroupidlistTag);
            if(!String.IsNullOrWhiteSpace(phoneNumber))
            {
                var groupIds = phoneNumber.Split(',');
                foreach(string groupId in groupIds)
                {
                    // int.Parse tolerates surrounding spaces, so "1, 2" works, but an empty piece
                    // such as in "1,,2" throws and drops the message.
                    groupIdList.Add(int.Parse(groupId));
                }
            }
        }

        /// <summary>
        /// Any group-list parameter clears the list and refills it with its own ids, so rule
        /// parameters take precedence over ids from the message.
        /// </summary>
        private void GetGroupIdListFromParameters(Dictionary<string, string> parameterDictionary,
            ref List<int> groupIdList)
        {
            foreach(KeyValuePair<string, string> parameter in parameterDictionary)
            {
                if(parameter.Key.ToLower() == QueueConstants.GroupidlistTag)
                {
                    // Clearing in place keeps the caller's list object, which Smartphone_Create
                    // has already assigned to the smartphone.
                    groupIdList.Clear();
                    var groupIds = parameter.Value.Split(',');
                    foreach(string groupId in groupIds)
                    {
                        groupIdList.Add(int.Parse(groupId));
                    }
                }
            }
        }

        #endregion
    }
}
