/*
 * Describes an MS server by id, name and URL. It converts to and from an MSServer XML element with
 * Id, Name and Url children, and AseServer nests these elements inside its MsServerOrder entries.
 * Sync copies another instance's name and URL. MsServerComparer orders instances by their ToString
 * text.
 */
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Cylerio.ASE.DataModel.Configuration
{
	/// <summary>
	/// Equals and GetHashCode are not overridden, so as a key in AseServer.MsServers an instance
	/// matches only itself.
	/// </summary>
	public class MsServer : IMsServer, IId_Object
	{
		private int id;

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public string Text
		{
			get { return Name; }
		}

		private string name;

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		private string url;

		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public MsServer()
			: this(-1, "MS1", "http://127.0.0.1/Cylerio/alertserver/asinterface.php")
		{
		}

		public MsServer(int id, string name, string url)
		{
			this.id = id;
			this.name = name;
			this.url = url;
		}

		public XmlElement SerializeObject(XmlDocument document)
		{
			try
			{
				XmlElement msServerNode = document.CreateElement("MSServer");

				XmlElement aseServerElement = document.CreateElement("Id");
				aseServerElement.InnerText = Id.ToString();
				msServerNode.AppendChild(aseServerElement);

				aseServerElement = document.CreateElement("Name");
				aseServerElement.InnerText = Name;
				msServerNode.AppendChild(aseServerElement);

				aseServerElement = document.CreateElement("Url");
				aseServerElement.InnerText = Url;
				msServerNode.AppendChild(aseServerElement);

				return msServerNode;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
			return null;
		}

		/// <summary>
		/// Returns null unless the element is named MSServer. A missing Id gives 0, unlike the -1
		/// of the parameterless constructor; an unparsable Id is logged and also leaves 0. Every
		/// child node must be an element, because the foreach casts each one.
		/// </summary>
		public static MsServer DeSerializeObject(XmlElement element)
		{
			if (element == null || element.Name != "MSServer")
			{
				return null;
			}

			int id = 0;
			string name = "";
			string url = "http://127.0.0.1/Cylerio/alertserver/asinterface.php";

			foreach (XmlElement childElement in element)
			{
				switch (childElement.Name)
				{
					case "Id":
						try
						{
							id = int.Parse(childElement.InnerText);
						}
						catch (Exception ex)
						{
							Logger.LogException(ex);
						}
						break;

					case "Name":
						name = childElement.InnerText;
						break;

					case "Url":
						url = childElement.InnerText;
						break;
				}
			}

			return new MsServer(id, name, url);
		}

		/// <summary>
		/// Id is left unchanged, and an argument that isn't an MsServer is ignored.
		/// </summary>
		public void Sync(IId_Object idObject)
		{
			MsServer msServer = idObject as MsServer;
			if (msServer == null)
			{
				return;
			}
			name = msServer.name;
			url = msServer.url;
		}

		public override string ToString()
		{
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append("ASEServer::Id:");
			strBuilder.Append(id);
			strBuilder.Append(";Name:");
			strBuilder.Append(name);
			strBuilder.Append(";Url:");
			strBuilder.Append(url);
			strBuilder.Append(";");

			return strBuilder.ToString();
		}
	}

	public class MsServerComparer : IComparer<MsServer>
	{
		/// <summary>
		/// Nulls sort first; otherwise the order follows the ToString text, whose id part comes
		/// first.
		/// </summary>
		public int Compare(MsServer x, MsServer y)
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
