/*
 * Combines every configuration section into one object and reads or writes it as a
 * ConfigurationSettings XML element. The constructor gives each section a default instance, so a
 * section missing from the input keeps those defaults after DeSerializeObject. GlobalSettings,
 * DatabaseConnectionSettings, NetworkSettings and RedundancySettings use their own reader and
 * writer methods. The other sections go through XmlSerializer. GetFullPath turns paths that begin
 * with the installation keyword into full paths, using GlobalSettings.InstallationPath.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Cylerio.ASE.DataModel.Configuration
{
	public class ConfigurationSettings
	{
		private const string ConfigurationSettingsTag = "ConfigurationSettings";

		/// <summary>
		/// XmlIgnore only matters when XmlSerializer handles this whole class. In that case only
		/// GlobalSettings and DatabaseConnectionSettings, which lack the attribute, would be
		/// included. SerializeObject below writes every section itself regardless.
		/// </summary>
		[XmlIgnore]
		public EmailConfigSettings EmailConfigSettings { get; set; }

		[XmlIgnore]
		public SmsConfigSettings SmsConfigSettings { get; set; }

		[XmlIgnore]
		public SmartphoneConfigSettings SmartphoneConfigSettings { get; set; }

		[XmlIgnore]
		public RedundancySettings RedundancySettings { get; set; }

		[XmlIgnore]
		public LogSettings3100 LogSettings { get; set; }

		[XmlIgnore]
		public NetworkSettings NetworkSettings { get; set; }

		[XmlIgnore]
		public SocialMediaConfigSettings SocialMediaConfigSettings { get; set; }

		public GlobalSettings GlobalSettings { get; set; }

		public DatabaseConnectionSettings DatabaseConnectionSettings { get; set; }

		[XmlIgnore]
		public GisSettings GisSettings { get; set; }

		[XmlIgnore]
		public LanguageSettings LanguageSettings { get; set; }

		[XmlIgnore]
		public QueueSettings QueueSettings { get; set; }

		public ConfigurationSettings()
		{
			DatabaseConnectionSettings = new DatabaseConnectionSettings();
			GlobalSettings = new GlobalSettings();
			EmailConfigSettings = new EmailConfigSettings();
			SmsConfigSettings = new SmsConfigSettings();
			RedundancySettings = new RedundancySettings();
			LogSettings = new LogSettings3100();
			NetworkSettings = new NetworkSettings();
			GisSettings = new GisSettings();
			SmartphoneConfigSettings = new SmartphoneConfigSettings();
			SocialMediaConfigSettings = new SocialMediaConfigSettings();
			LanguageSettings = new LanguageSettings();
			QueueSettings = new QueueSettings();
		}

		/// <summary>
		/// A null path, or one without the keyword prefix, is returned unchanged. The keyword with
		/// an empty InstallationPath throws. Example, with InstallationPath "." and the path
		/// keyword + "\\Logs\\a.log" on a system using '/': the remainder becomes "/Logs/a.log",
		/// the trim makes it "Logs/a.log", and the result is the work folder joined with
		/// "./Logs/a.log". An absolute InstallationPath makes Path.Combine drop the work folder.
		/// </summary>
		public string GetFullPath(string path)
		{
			string fullPath = path;

			if (path != null && path.StartsWith(Constants.InstallationPathKeyword))
			{
				if (string.IsNullOrEmpty(GlobalSettings.InstallationPath))
				{
					throw new Exception("InstallationPath Is Empty");
				}

				// The default paths are written with backslashes, which name no folder where another
				// separator is used.
				string relativePath = path.Remove(0, Constants.InstallationPathKeyword.Length).Replace('\\', Path.DirectorySeparatorChar);
				// Path.Combine discards all earlier parts when a later part starts with a
				// separator. Without this trim the result would be just "/Logs/a.log".
				relativePath = relativePath.TrimStart(Path.DirectorySeparatorChar);

				// A relative installation path, such as the shipped ".", is taken from the work
				// folder, the program's own folder.
				fullPath = Path.Combine(Constants.WorkFolderPath, GlobalSettings.InstallationPath, relativePath);
			}

			return fullPath;
		}

		/// <summary>
		/// Sections are written in a fixed order, and null ones are skipped. Each section written
		/// by XmlSerializer must come out under the element name DeSerializeObject looks for, such
		/// as LogSettings for LogSettings3100, or it will not be read back. An exception is logged
		/// and stops writing, so the output may be partial.
		/// </summary>
		public void SerializeObject(XmlWriter xmlWriter)
		{
			try
			{
				xmlWriter.WriteStartElement(ConfigurationSettingsTag);

				if (GlobalSettings != null)
				{
					GlobalSettings.SerializeObject(xmlWriter);
				}

				if (DatabaseConnectionSettings != null)
				{
					DatabaseConnectionSettings.SerializeObject(xmlWriter);
				}

				if (NetworkSettings != null)
				{
					NetworkSettings.SerializeObject(xmlWriter);
				}

				if (RedundancySettings != null)
				{
					RedundancySettings.SerializeObject(xmlWriter);
				}

				if (EmailConfigSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(EmailConfigSettings));
					serializer.Serialize(xmlWriter, EmailConfigSettings);
				}

				if (SmsConfigSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(SmsConfigSettings));
					serializer.Serialize(xmlWriter, SmsConfigSettings);
				}

				if (SmartphoneConfigSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(SmartphoneConfigSettings));
					serializer.Serialize(xmlWriter, SmartphoneConfigSettings);
				}

				if (SocialMediaConfigSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(SocialMediaConfigSettings));
					serializer.Serialize(xmlWriter, SocialMediaConfigSettings);
				}

				if (LogSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(LogSettings3100));
					serializer.Serialize(xmlWriter, LogSettings);
				}

				if (GisSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(GisSettings));
					serializer.Serialize(xmlWriter, GisSettings);
				}

				if (LanguageSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(LanguageSettings));
					serializer.Serialize(xmlWriter, LanguageSettings);
				}

				if (QueueSettings != null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(QueueSettings));
					serializer.Serialize(xmlWriter, QueueSettings);
				}

				xmlWriter.WriteEndElement();
			}
			catch (Exception exc)
			{
				Logger.LogException(exc);
			}

		}

		/// <summary>
		/// Walks every node and dispatches on the element name alone, at any depth. The enclosing
		/// ConfigurationSettings element and unknown names fall through. Each matched section is
		/// read through a ReadSubtree reader scoped to that element. Any exception, including a
		/// null reader or XmlSerializer.Deserialize failing on a malformed section, is logged, and
		/// the method returns null rather than the partly filled object.
		/// </summary>
		public static ConfigurationSettings DeSerializeObject(XmlReader xmlReader)
		{
			ConfigurationSettings configurationSettings = new ConfigurationSettings();

			try
			{
				while (xmlReader.Read())
				{
					switch (xmlReader.NodeType)
					{
						case XmlNodeType.Element:
							var elementName = xmlReader.Name;

							switch (elementName)
							{
								case "GlobalSettings":
									// If a section reader returns null, this property becomes null
									// rather than keeping the default instance.
									configurationSettings.GlobalSettings = GlobalSettings.DeSerializeObject(xmlReader.ReadSubtree());
									break;

								case "DatabaseConnectionSettings":
									configurationSettings.DatabaseConnectionSettings = DatabaseConnectionSettings.DeSerializeObject(xmlReader.ReadSubtree());
									break;

								case "NetworkSettings":
									configurationSettings.NetworkSettings = NetworkSettings.DeSerializeObject(xmlReader.ReadSubtree());
									break;

								case "RedundancySettings":
									configurationSettings.RedundancySettings = RedundancySettings.DeSerializeObject(xmlReader.ReadSubtree());
									break;

								case "EmailConfigSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(EmailConfigSettings));
										// The as cast gives null only if Deserialize returns
										// another type; a malformed section throws instead.
										configurationSettings.EmailConfigSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as EmailConfigSettings;
									}
									break;

								case "SmsConfigSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(SmsConfigSettings));
										configurationSettings.SmsConfigSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as SmsConfigSettings;
									}
									break;

								case "SmartphoneConfigSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(SmartphoneConfigSettings));
										configurationSettings.SmartphoneConfigSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as SmartphoneConfigSettings;
									}
									break;

								case "SocialMediaConfigSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(SocialMediaConfigSettings));
										configurationSettings.SocialMediaConfigSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as SocialMediaConfigSettings;
									}
									break;

								case "LogSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(LogSettings3100));
										configurationSettings.LogSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as LogSettings3100;
									}
									break;

								case "GisSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(GisSettings));
										configurationSettings.GisSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as GisSettings;
									}
									break;

								case "LanguageSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(LanguageSettings));
										configurationSettings.LanguageSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as LanguageSettings;
									}
									break;

								case "QueueSettings":
									{
										XmlSerializer serializer = new XmlSerializer(typeof(QueueSettings));
										configurationSettings.QueueSettings = serializer.Deserialize(xmlReader.ReadSubtree()) as QueueSettings;
									}
									break;
							}

							break;
					}
				}
				return configurationSettings;
			}
			catch (Exception exc)
			{
				Logger.LogException(exc);
			}
			return null;
		}
	}
}
