/*
 * Reads an element's Id attribute as an int, giving -1 when it is absent or unparsable.
 */
using System.Xml;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	// ReSharper disable once InconsistentNaming
	public static class MessageLibrary
	{
		public static int GetId(XmlElement xmlElement)
		{
			int id;
			if (int.TryParse(xmlElement.GetAttribute("Id"), out id))
			{
				return id;
			}
			return -1;
		}
	}
}
