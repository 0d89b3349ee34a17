/*
 * Holds an enabled flag with a user name and password, and converts them to and from an
 * AuthenticationSettings element with Enabled, UserName and Password children. Two writers produce
 * this shape: one builds an XmlElement, the other streams to an XmlWriter. Two matching readers
 * parse it back. All four log exceptions; the XmlElement writer and both readers return null when
 * an exception reaches their outer handler.
 */
using System;
using System.Xml;

namespace Cylerio.ASE.DataModel.Configuration
{
	public class AuthenticationSettings
	{
		public static string AuthenticationSettingsTag = "AuthenticationSettings";

		private string password;
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		private string userName;
		public string UserName
		{
			get { return userName; }
			set { userName = value; }
		}

		private bool enabled;
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public AuthenticationSettings()
		{
			enabled = false;
			userName = string.Empty;
			password = string.Empty;
		}

		public AuthenticationSettings(bool enabled, string userName, string password)
		{
			this.enabled = enabled;
			this.userName = userName;
			this.password = password;
		}

		public XmlElement SerializeObject(XmlDocument document)
		{
			try
			{
				XmlElement result = document.CreateElement(AuthenticationSettingsTag);

				XmlElement element = document.CreateElement("Enabled");
				element.InnerText = enabled.ToString();
				result.AppendChild(element);

				element = document.CreateElement("UserName");
				element.InnerText = userName;
				result.AppendChild(element);

				element = document.CreateElement("Password");
				element.InnerText = password;
				result.AppendChild(element);

				return result;
			}
			catch (Exception exc)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(exc);
			}
			return null;
		}

		public void SerializeObject(XmlWriter xmlWriter)
		{
			try
			{
				xmlWriter.WriteStartElement(AuthenticationSettingsTag);
				xmlWriter.WriteElementString("Enabled", enabled.ToString());
				xmlWriter.WriteElementString("UserName", userName);
				xmlWriter.WriteElementString("Password", password);

				xmlWriter.WriteEndElement();

			}
			catch (Exception exc)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(exc);
			}

		}

		/// <summary>
		/// The element's own name is not checked. Missing or unparsable children keep the
		/// parameterless constructor's defaults. bool.TryParse accepts the "True"/"False" text the
		/// writers produce, in any case.
		/// </summary>
		public static AuthenticationSettings DeSerializeObject(XmlElement element)
		{
			try
			{
				if (element != null)
				{
					AuthenticationSettings authenticationSettings = new AuthenticationSettings();
					foreach (XmlElement childElement in element)
					{
						bool enabled;
						if (childElement.Name == "Enabled")
						{
							if (bool.TryParse(childElement.InnerText, out enabled))
							{
								authenticationSettings.enabled = enabled;
							}
						}
						if (childElement.Name == "UserName")
						{
							authenticationSettings.userName = childElement.InnerText;
						}
						if (childElement.Name == "Password")
						{
							authenticationSettings.password = childElement.InnerText;
						}
					}

					return authenticationSettings;
				}
			}
			catch (Exception exc)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(exc);
			}
			return null;
		}

		/// <summary>
		/// Reads until the reader ends, so callers pass a reader limited to this element, such as
		/// one from ReadSubtree. The last element name seen decides which property a text or CDATA
		/// value goes to. An element with no text keeps its default.
		/// </summary>
		public static AuthenticationSettings DeSerializeObject(XmlReader xmlReader)
		{
			try
			{
				if (xmlReader != null)
				{
					AuthenticationSettings authenticationSettings = new AuthenticationSettings();
					string context = null;
					while (xmlReader.Read())
					{
						try
						{
							if (xmlReader.NodeType == XmlNodeType.Element)
							{
								context = xmlReader.Name;
							}
							else if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
							{
								if (context != null)
								{
									switch (context)
									{
										case "Enabled":
											// XmlConvert.ToBoolean accepts only lowercase
											// true/false or 1/0, but bool.ToString writes
											// "True"/"False"; lowering the text bridges the two. A
											// bad value is logged and reading goes on.
											authenticationSettings.Enabled = XmlConvert.ToBoolean(xmlReader.Value.ToLower());
											break;
										case "UserName":
											authenticationSettings.UserName = xmlReader.Value;
											break;
										case "Password":
											authenticationSettings.Password = xmlReader.Value;
											break;
									}
								}
							}
						}
						catch (Exception exc)
						{
							Cylerio.CommonLibrary.Logging.Logger.LogException(exc);
						}
					}
					return authenticationSettings;
				}
			}
			catch (Exception exc)
			{
				Cylerio.CommonLibrary.Logging.Logger.LogException(exc);
			}
			return null;
		}

		/// <summary>
		/// The password is masked with one asterisk per character, e.g. "admin: *****" for a
		/// five-character password. Returns null when disabled.
		/// </summary>
		public override string ToString()
		{
			if (enabled)
			{
				return userName + ": " + new string('*', password.Length);
			}
			else
			{
				return null;
			}
		}
	}
}
