/*
 * Holds one output entry (id, name, location) and its template link, which is kept both as a
 * TemplateId number, read from and written to the settings file, and as an optional resolved
 * TemplateItem object.
 */
namespace Cylerio.PowerPointConvertor.Data
{
	public class OutputItem
	{
		private int _id;
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		private string _name;
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		private string _location;
		public string Location
		{
			get { return _location; }
			set { _location = value; }
		}

		private int _templateId;
		public int TemplateId
		{
			get { return _templateId; }
			set { _templateId = value; }
		}

		private TemplateItem _templateItem;
		public TemplateItem TemplateItem
		{
			get
			{
				return _templateItem;
			}
			set
			{
				// Setting a template copies its Id into TemplateId, and setting null writes 0;
				// assigning the value already held, including null over null, leaves TemplateId
				// unchanged.
				if (_templateItem != value)
				{
					_templateItem = value;
					if (_templateItem != null)
					{
						_templateId = _templateItem.Id;
					} else
					{
						_templateId = 0;
					}
				}
			}
		}

		public OutputItem(int id, string name, string location, int templateId)
		{
			_id = id;
			_name = name;
			_location = location;
			_templateId = templateId;
		}

		public override string ToString()
		{
			return _name;
		}
	}
}
