/*
 * Describes one ASE server: its id, name, address and port, a list of template ids, and a
 * dictionary of MsServer entries, each mapped to an order index. SerializeObject writes all of
 * this into an ASEServer XML element and calls MsServer.SerializeObject for each entry.
 * DeSerializeObject rebuilds an instance from such an element, using DeSerializeMsServerOrder and
 * MsServer.DeSerializeObject. Sync copies connection fields from another instance, and
 * AseServerComparer orders instances by their ToString text.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Cylerio.ASE.DataModel.Configuration
{
	public class AseServer : IAseServer, IId_Object
	{
		private int _id = -1;
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Text
		{
			get { return ServerName; }
		}

		private string _serverName = "AseServer";
		public string ServerName
		{
			get { return _serverName; }
			// A null or empty value is ignored, so the old name stays. The constructors assign the
			// field directly and skip this check, so DeSerializeObject can still produce an empty
			// name.
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					_serverName = value;
				}
			}
		}

		private string _ipString = "127.0.0.1";
		public string IpAddress
		{
			get { return _ipString; }
			set { _ipString = value; }
		}

		private int _serverPort = 13003;
		public int ServerPort
		{
			get { return _serverPort; }
			set { _serverPort = value; }
		}

		private IList<int> _templates = new List<int>();

		public IList<int> Templates
		{
			get { return _templates; }
			set { _templates = value; }
		}

		public bool HasTemplates
		{
			get { return _templates != null && _templates.Count > 0; }
		}

		[XmlIgnore]
		public IPEndPoint IPEndPoint
		{
			// A new endpoint is built on every read. If the text doesn't parse, TryParse leaves
			// address null and the IPEndPoint constructor throws ArgumentNullException. A port
			// outside 0 to 65535 makes it throw ArgumentOutOfRangeException.
			get
			{
				IPAddress address;
				IPAddress.TryParse(_ipString == null ? "" : _ipString, out address);

				return new IPEndPoint(address, ServerPort);
			}
		}

		/// <summary>
		/// Values are order indexes. MsServer doesn't override equality, so a key matches only the
		/// same object; lookups by id go through GetMsServer and GetMsServerIndex.
		/// </summary>
		[XmlIgnore]
		public Dictionary<MsServer, int> MsServers { get; set; }

		[XmlIgnore]
		public IDictionary<int, int> BackupAseServers { get; set; }

		public bool HasMsServers
		{
			get
			{
				//if the dictionary is not null and has at least one item in it
				if (MsServers != null && MsServers.Count > 0)
				{
					return true;
				}
				return false;
			}
		}

		public AseServer()
		{
			MsServers = new Dictionary<MsServer, int>();
		}

		public AseServer(int id, string serverName, string ipAddress, int serverPort) : this()
		{
			_id = id;
			_serverName = serverName;
			_ipString = ipAddress;
			_serverPort = serverPort;
		}

		public AseServer(int id, string serverName, string ipAddress, int serverPort, IList<int> templates, Dictionary<MsServer, int> msServers)
			: this(id, serverName, ipAddress, serverPort)
		{
			_templates = templates;
			MsServers = msServers;
		}

		/// <summary>
		/// A linear scan that returns the first key with a matching Id, or null. MsServers must not
		/// be null.
		/// </summary>
		public MsServer GetMsServer(int msServerId)
		{
			foreach (KeyValuePair<MsServer, int> keyValuePair in MsServers)
			{
				if (keyValuePair.Key.Id == msServerId)
				{
					return keyValuePair.Key;
				}
			}
			return null;
		}

		public int GetMsServerIndex(int serverId)
		{
			foreach (KeyValuePair<MsServer, int> keyValuePair in MsServers)
			{
				if (keyValuePair.Key.Id == serverId)
				{
					return keyValuePair.Value;
				}
			}
			return -1;
		}

		/// <summary>
		/// Children are written in this order: Id, ServerName, IpAddress, Port, Templates,
		/// BackupASEServers, and MSServers only when entries exist. Any exception, such as one from
		/// a null Templates list, is logged and gives null instead of a partial element.
		/// </summary>
		public XmlElement SerializeObject(XmlDocument document)
		{
			try
			{
				XmlElement aseServerNode = document.CreateElement("ASEServer");

				XmlElement aseServerElement = document.CreateElement("Id");
				aseServerElement.InnerText = Id.ToString();
				aseServerNode.AppendChild(aseServerElement);

				aseServerElement = document.CreateElement("ServerName");
				aseServerElement.InnerText = ServerName;
				aseServerNode.AppendChild(aseServerElement);

				aseServerElement = document.CreateElement("IpAddress");
				aseServerElement.InnerText = IpAddress;
				aseServerNode.AppendChild(aseServerElement);

				aseServerElement = document.CreateElement("Port");
				aseServerElement.InnerText = ServerPort.ToString();
				aseServerNode.AppendChild(aseServerElement);

				aseServerElement = document.CreateElement("Templates");
				aseServerNode.AppendChild(aseServerElement);

				foreach (int templateId in Templates)
				{
					XmlElement templateElement = document.CreateElement("Template");
					XmlAttribute attribute = document.CreateAttribute("TemplateId");
					attribute.Value = templateId.ToString();
					templateElement.Attributes.Append(attribute);
					aseServerElement.AppendChild(templateElement);
				}

				// Setup Backup ASE Server List
				aseServerElement = document.CreateElement("BackupASEServers");
				aseServerNode.AppendChild(aseServerElement);

				if (MsServers != null && MsServers.Count > 0)
				{
					XmlElement msServersElement = document.CreateElement("MSServers");
					aseServerNode.AppendChild(msServersElement);

					foreach (KeyValuePair<MsServer, int> keyValuePair in MsServers)
					{
						XmlElement msServerOrderElement = document.CreateElement("MsServerOrder");
						msServersElement.AppendChild(msServerOrderElement);

						XmlElement indexElement = document.CreateElement("Index");
						indexElement.InnerText = keyValuePair.Value.ToString();
						msServerOrderElement.AppendChild(indexElement);

						indexElement = keyValuePair.Key.SerializeObject(document);
						msServerOrderElement.AppendChild(indexElement);
					}
				}
				return aseServerNode;
			}
			catch (Exception exc)
			{
				Logger.LogException(exc);
			}
			return null;
		}

		/// <summary>
		/// Returns null unless the element is named ASEServer. Every child node must be an element,
		/// because the foreach casts each one, and a comment child throws InvalidCastException.
		/// Unknown names are ignored, and missing ones keep the defaults below.
		/// </summary>
		public static AseServer DeSerializeObject(XmlElement element)
		{
			if (element == null || element.Name != "ASEServer")
			{
				return null;
			}

			int id = -1;
			string serverName = "";
			string ipAddress = "";
			int port = 13003;
			List<int> templates = new List<int>();

			Dictionary<MsServer, int> msServers = new Dictionary<MsServer, int>();

			foreach (XmlElement childElement in element)
			{
				switch (childElement.Name)
				{
					case "Id":
						try
						{
							id = int.Parse(childElement.InnerText);
						}
						catch (Exception exc)
						{
							Logger.LogException(exc);
						}
						break;

					case "ServerName":
						serverName = childElement.InnerText;
						break;

					case "IpAddress":
						ipAddress = childElement.InnerText;
						break;

					case "Port":
						try
						{
							port = int.Parse(childElement.InnerText);
						}
						catch (Exception exc)
						{
							Logger.LogException(exc);
						}
						break;

					case "Templates":
						// A second Templates element replaces the earlier list. Children without a
						// TemplateId attribute, or with a non-integer one, are skipped.
						templates = new List<int>();
						foreach (XmlElement templateElement in childElement.Cast<XmlElement>().Where(innerChild => innerChild.Name == "Template" && innerChild.HasAttribute("TemplateId")))
						{
							int templateId;
							if (int.TryParse(templateElement.GetAttribute("TemplateId"), out templateId))
							{
								templates.Add(templateId);
							}
						}
						break;

					case "MSServers":
						foreach (XmlElement msServerOrderElement in childElement)
						{
							KeyValuePair<MsServer, int> msServerOrderKeyValuePair = DeSerializeMsServerOrder(msServerOrderElement);
							// An MsServerOrder with no readable MSServer child gives a null key.
							// Dictionary.Add then throws ArgumentNullException, which leaves this
							// method.
							msServers.Add(msServerOrderKeyValuePair.Key, msServerOrderKeyValuePair.Value);
						}
						break;
				}
			}
			return new AseServer(id, serverName, ipAddress, port, templates, msServers);
		}

		/// <summary>
		/// Both values start at defaults: index 0 and a null server. The first exception ends the
		/// loop, so later children are not read. Because the writer puts Index before MSServer, an
		/// Index text of "x" leaves the server null.
		/// </summary>
		public static KeyValuePair<MsServer, int> DeSerializeMsServerOrder(XmlElement element)
		{
			int index = 0;
			MsServer msServer = null;
			try
			{
				foreach (XmlElement childElement in element)
				{
					switch (childElement.Name)
					{
						case "Index":
							index = XmlConvert.ToInt32(childElement.InnerText);
							break;

						case "MSServer":
							msServer = MsServer.DeSerializeObject(childElement);
							break;
					}
				}
			}
			catch (Exception exc)
			{
				Logger.LogException(exc);
			}
			return new KeyValuePair<MsServer, int>(msServer, index);
		}

		/// <summary>
		/// Copies the name, address, port and the template list reference; Id, MsServers and
		/// BackupAseServers stay as they are. Both instances then share one template list. An
		/// argument that isn't an AseServer is ignored.
		/// </summary>
		public void Sync(IId_Object idObject)
		{
			AseServer aseServer = idObject as AseServer;
			if (aseServer == null)
			{
				return;
			}
			_serverName = aseServer._serverName;
			_ipString = aseServer._ipString;
			_serverPort = aseServer._serverPort;
			_templates = aseServer._templates;
		}

		public override string ToString()
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append("ASEServer::Id:");
			strBuilder.Append(_id);
			strBuilder.Append(";ServerName:");
			strBuilder.Append(_serverName);
			strBuilder.Append(";IpAddress:");
			strBuilder.Append(_ipString);
			strBuilder.Append(";ServerPort:");
			strBuilder.Append(_serverPort);
			strBuilder.Append(";");

			return strBuilder.ToString();
		}
	}

	public class AseServerComparer : IComparer<AseServer>
	{
		/// <summary>
		/// Nulls sort before any instance. Otherwise the ToString texts are compared, so the id
		/// text decides first: Id 10 sorts before Id 9 because the character 1 comes before 9.
		/// </summary>
		public int Compare(AseServer x, AseServer y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}
				return -1;
			}
			if (y == null)
			{
				return 1;
			}
			return x.ToString().CompareTo(y.ToString());
		}
	}
}
