/*
 * Converts ConfigurationType to and from text. ToEnum ignores case, and unknown values in either
 * direction fall back to All.
 */
using System;

namespace Cylerio.ASE.DataModel.Configuration
{
	public class ConfigurationTypeConvertor
	{
		public static string ToString(ConfigurationType type)
		{
			switch (type)
			{
				case ConfigurationType.All:
					return "All";
				case ConfigurationType.File:
					return "File";
			}
			return "All";
		}

		/// <summary>
		/// A null kind throws NullReferenceException at ToLower.
		/// </summary>
		public static ConfigurationType ToEnum(string kind)
		{
			switch (kind.ToLower())
			{
				case "all":
					return ConfigurationType.All;
				case "file":
					return ConfigurationType.File;
			}
			return ConfigurationType.All;
		}
	}
}
