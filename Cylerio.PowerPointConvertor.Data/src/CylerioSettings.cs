/*
 * Loads display settings (display time, image quality, red-border flag, transition name) and lists
 * of output and template entries from cylerioconfig.xml in a given folder, and writes them back.
 * The constructor reads the file once and fills the fields, which keep their initialiser defaults
 * when the file, an element or a value is missing or unparsable. It then links each output to its
 * template by id. Property setters raise PropertyChanged only when a value really changes.
 * BackupSettings and RestoreSettings snapshot and roll back the four scalar settings. Save merges
 * the current values into the existing file, and load and save errors are traced, never rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using Cylerio.PowerPointConvertor.Data;

namespace CyleRio.PowerPointConvertor.Data
{
    /// <summary>
    /// Display settings kept in cylerioconfig.xml inside the folder given to the constructor. The
    /// field initialisers are the defaults used when the file or one of its elements is missing.
    /// </summary>
    public class CylerioSettings : INotifyPropertyChanged
    {
        private int _displayTime = 20;
        private int _imageQuality = 80;
        private bool _showRedBorder = true;
        private string _transition = "Wipe to Center";
        private readonly List<TemplateItem> _templates = new List<TemplateItem>();
        private readonly List<OutputItem> _outputItems = new List<OutputItem>();

        public string DisplayTimeText
        {
            get
            {
                return _displayTime.ToString();
            }
            set
            {
                int time;
                // When parsing fails, TryParse sets time to 0, so text such as "abc" sets the
                // display time to 0. This setter writes the field directly and raises no
                // PropertyChanged, unlike DisplayTime.
                int.TryParse(value, out time);
                _displayTime = time;
            }
        }

        public string ImageQualityText
        {
            get
            {
                return _imageQuality.ToString();
            }
            set
            {
                // Unlike DisplayTimeText, this throws FormatException on non-numeric text and
                // OverflowException on out-of-range text, leaving the old value in place; it also
                // raises no change event.
                _imageQuality = Int32.Parse(value);
            }
        }

        public int DisplayTime
        {
            get
            {
                return _displayTime;
            }
            set
            {
                // Comparing before assigning means listeners are notified only on a real change;
                // the three setters below follow the same rule.
                if (_displayTime != value)
                {
                    _displayTime = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("DisplayTime"));
                }
            }
        }

        public int ImageQuality
        {
            get
            {
                return _imageQuality;
            }
            set
            {
                if (_imageQuality != value)
                {
                    _imageQuality = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ImageQuality"));
                }
            }
        }

        public bool ShowRedBorder
        {
            get
            {
                return _showRedBorder;
            }
            set
            {
                if (_showRedBorder != value)
                {
                    _showRedBorder = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("ShowRedBorder"));
                }
            }
        }

        public string Transition
        {
            get
            {
                return _transition;
            }
            set
            {
                if (_transition != value)
                {
                    _transition = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Transition"));
                }
            }
        }

        /// <summary>
        /// Both list properties return the live lists, so callers add and remove items directly;
        /// Save, the unique-id helpers and the template lookup all read these same lists.
        /// </summary>
        public List<TemplateItem> Templates { get { return _templates; } }
        public List<OutputItem> OutputItems { get { return _outputItems; } }

        /// <summary>
        /// Filled only by BackupSettings; before that they hold 0, 0, false and null, which
        /// RestoreSettings would apply as they are.
        /// </summary>
        private int _oldDisplayTime;
        private int _oldImageQuality;
        private bool _oldShowRedBorder;
        private string _oldTransition;
        private readonly string _configFilePath;
        /// <summary>
        /// These names are shared by the constructor and Save, so renaming one changes the file
        /// format and makes existing files lose that setting on load.
        /// </summary>
        private const string ElementName = "config";
        private const string DisplayTimeTag = "displayTime";
        private const string ImageQualityTag = "imageQuality";
        private const string ShowRedBorderTag = "showRedBorder";
        private const string TransitionTag = "transition";
        private const string OutputsTag = "outputs";
        private const string OutputTag = "output";
        private const string TemplatesTag = "templates";
        private const string TemplateTag = "template";
        private const string IdTag = "id";
        private const string NameTag = "name";
        private const string LocationTag = "location";
        private const string IsDefaultTag = "isDefault";
        private const string ValueTag = "value";

        public CylerioSettings(string path)
        {
            try
            {
                // A null path makes Path.Combine throw, and the catch below only traces it,
                // leaving _configFilePath null for later Save calls.
                _configFilePath = Path.Combine(path, "cylerioconfig.xml");
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                // With no file the document stays empty, the lookup below finds nothing, and every
                // default is kept.
                if (File.Exists(_configFilePath))
                {
                    doc.Load(_configFilePath);
                }
                // Matches only a root element named config; a file with any other root is treated
                // like an empty one.
                var element = doc.SelectSingleNode(ElementName) as XmlElement;
                if (element != null)
                {
                    foreach (XmlElement xe in element)
                    {
                        switch (xe.Name)
                        {
                            case DisplayTimeTag:
                                int displayTime;
                                // A missing or unparsable value keeps the current default, e.g.
                                // value="abc" leaves the display time at 20.
                                if (int.TryParse(xe.GetAttribute(ValueTag), out displayTime)) _displayTime = displayTime;
                                break;
                            case ImageQualityTag:
                                int imageQuality;
                                if (int.TryParse(xe.GetAttribute(ValueTag), out imageQuality)) _imageQuality = imageQuality;
                                break;
                            case ShowRedBorderTag:
                                bool showRedBorder;
                                if (bool.TryParse(xe.GetAttribute(ValueTag), out showRedBorder)) _showRedBorder = showRedBorder;
                                break;
                            case TransitionTag:
                                // GetAttribute returns an empty string when the attribute is
                                // absent, so a transition element without a value replaces the
                                // default with "" instead of keeping it.
                                _transition = xe.GetAttribute(ValueTag);
                                break;
                            case OutputsTag:
                                foreach (XmlElement outputElement in xe)
                                {
                                    if (outputElement.Name == OutputTag)
                                    {
                                        // Per-entry defaults: an output with no id or template
                                        // child gets 0 for that number, and missing name or
                                        // location stay null.
                                        int id = 0;
                                        string name = null;
                                        string location = null;
                                        int templateId = 0;

                                        foreach (XmlElement element1 in outputElement)
                                        {
                                            switch (element1.Name)
                                            {
                                                case IdTag:
                                                    var att = element1.GetAttribute(ValueTag);
                                                    // Inside the switch, continue moves on to the next
                                                    // child element, so an empty id leaves id unchanged.
                                                    if (string.IsNullOrEmpty(att)) continue;
                                                    // If the text is not a number, TryParse writes 0 to
                                                    // id, even over an id read from an earlier child.
                                                    int.TryParse(att, out id);
                                                    break;
                                                case NameTag:
                                                    name = element1.GetAttribute(ValueTag);
                                                    break;
                                                case LocationTag:
                                                    location = element1.GetAttribute(ValueTag);
                                                    break;
                                                case TemplateTag:
                                                    att = element1.GetAttribute(ValueTag);
                                                    if (!string.IsNullOrEmpty(att))
                                                    {
                                                        int.TryParse(att, out templateId);
                                                    }
                                                    break;
                                            }
                                        }
                                        // Every output element becomes an item even when all its
                                        // children are missing; duplicate ids are not checked
                                        // here.
                                        var outputItem = new OutputItem(id, name, location, templateId);
                                        _outputItems.Add(outputItem);
                                    }
                                }
                                break;
                            case TemplatesTag:
                                foreach (XmlElement templateElement in xe)
                                {
                                    if (templateElement.Name == TemplateTag)
                                    {
                                        int id = 0;
                                        string name = null;
                                        string location = null;
                                        bool isDefault = false;

                                        foreach (XmlElement element1 in templateElement)
                                        {
                                            switch (element1.Name)
                                            {
                                                case IdTag:
                                                    var att = element1.GetAttribute(ValueTag);
                                                    if (string.IsNullOrEmpty(att)) continue;
                                                    int.TryParse(att, out id);
                                                    break;
                                                case NameTag:
                                                    name = element1.GetAttribute(ValueTag);
                                                    break;
                                                case LocationTag:
                                                    location = element1.GetAttribute(ValueTag);
                                                    break;
                                                case IsDefaultTag:
                                                    att = element1.GetAttribute(ValueTag);
                                                    if (!string.IsNullOrEmpty(att))
                                                    {
                                                        bool.TryParse(att, out isDefault);
                                                    }
                                                    break;
                                            }
                                        }
                                        // As with outputs, each template element is added as read,
                                        // so two templates may share an id and lookups then return
                                        // the first.
                                        var template = new TemplateItem(id, name, location, isDefault);
                                        _templates.Add(template);
                                    }
                                }
                                break;
                        }
                    }
                }
                // Linking runs after the whole file is read, so templates listed after outputs are
                // still found. When no template has the id, the setter sees null over null and
                // keeps TemplateId, e.g. TemplateId 5 stays 5 with TemplateItem null.
                foreach (OutputItem outputItem in OutputItems)
                {
                    outputItem.TemplateItem = GetTemplateItem(outputItem.TemplateId);
                }
            }
            catch (Exception ex)
            {
                // Any failure stops parsing at that point; values and items read so far stay, and
                // the constructor itself does not throw.
                Trace.WriteLine("CylerioSettings::CylerioSettings: Exception " + ex);
            }
        }

        /// <summary>
        /// The lookup is anchored at the document root ("config/" + name) whatever the parent is.
        /// Top-level settings are found and reused; nested names such as config/output or config/id
        /// normally match nothing, so each call with an output or template parent appends a new
        /// child to it.
        /// </summary>
        private static XmlElement GetElement(XmlDocument doc, XmlNode configElement, string elementName)
        {
            var outputsElement = doc.SelectSingleNode("config/" + elementName) as XmlElement;
            if (outputsElement == null)
            {
                outputsElement = doc.CreateElement(elementName);
                configElement.AppendChild(outputsElement);
            }
            return outputsElement;
        }


        #region PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Linear search returning the first matching output or null; it serves only
        /// GetUniqueOutputId.
        /// </summary>
        private OutputItem GetOutputItem(int id)
        {
            foreach (var outputItem in _outputItems)
            {
                if (outputItem.Id == id)
                {
                    return outputItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the four scalar settings are captured; changes to Templates and OutputItems are not
        /// rolled back by RestoreSettings.
        /// </summary>
        public void BackupSettings()
        {
            _oldDisplayTime = DisplayTime;
            _oldImageQuality = ImageQuality;
            _oldShowRedBorder = ShowRedBorder;
            _oldTransition = Transition;
        }

        public void RestoreSettings()
        {
            // Assigning through the properties notifies listeners for each value that differs from
            // the current one.
            DisplayTime = _oldDisplayTime;
            ImageQuality = _oldImageQuality;
            ShowRedBorder = _oldShowRedBorder;
            Transition = _oldTransition;
        }
  
        public void Save()
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                try
                {
                    // A failed load is only traced and does not stop the save.
                    if (File.Exists(_configFilePath))
                    {
                        doc.Load(_configFilePath);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("CylerioSettings::Save: " + ex.Message);
                }

                //Add config-root element
                var mainElement = doc.SelectSingleNode(ElementName) as XmlElement;
                // Without a config root, one is created so the elements below have a parent.
                if (mainElement == null)
                {
                    mainElement = doc.CreateElement(ElementName);
                    doc.AppendChild(mainElement);
                }

                //Add display time element
                var element = GetElement(doc, mainElement, DisplayTimeTag);
                // Existing setting elements are updated in place; other elements already in the
                // file are left untouched.
                element.SetAttribute(ValueTag, _displayTime.ToString());

                //Add image quality element
                element = GetElement(doc, mainElement, ImageQualityTag);
                element.SetAttribute(ValueTag, _imageQuality.ToString());

                //Add show red border element
                element = GetElement(doc, mainElement, ShowRedBorderTag);
                element.SetAttribute(ValueTag, _showRedBorder.ToString());

                //Add transition element
                element = GetElement(doc, mainElement, TransitionTag);
                element.SetAttribute(ValueTag, _transition);

                //Add outputs element
                var outputsElement = GetElement(doc, mainElement, OutputsTag);
                // RemoveAll drops the old children and attributes, so the outputs list is rebuilt
                // from _outputItems and deleted entries vanish from the file.
                outputsElement.RemoveAll();

                foreach (var outputItem in _outputItems)
                {
                    // Per GetElement, this normally creates a fresh output element for each item,
                    // and the four children below are new as well.
                    var outputElement = GetElement(doc, outputsElement, OutputTag);

                    element = GetElement(doc, outputElement, IdTag);
                    element.SetAttribute(ValueTag, outputItem.Id.ToString());

                    element = GetElement(doc, outputElement, NameTag);
                    element.SetAttribute(ValueTag, outputItem.Name);

                    element = GetElement(doc, outputElement, LocationTag);
                    element.SetAttribute(ValueTag, outputItem.Location);

                    element = GetElement(doc, outputElement, TemplateTag);
                    // The id is written rather than the template object; OutputItem keeps
                    // TemplateId in step when TemplateItem is set.
                    element.SetAttribute(ValueTag, outputItem.TemplateId.ToString());
                }

                //Add templates element
                var templatesElement = GetElement(doc, mainElement, TemplatesTag);
                // Cleared for the same reason as outputs, so only the templates in _templates are
                // written.
                templatesElement.RemoveAll();

                foreach (var template in _templates)
                {
                    var templateElement = GetElement(doc, templatesElement, TemplateTag);

                    element = GetElement(doc, templateElement, IdTag);
                    element.SetAttribute(ValueTag, template.Id.ToString());

                    element = GetElement(doc, templateElement, NameTag);
                    element.SetAttribute(ValueTag, template.Name);

                    element = GetElement(doc, templateElement, LocationTag);
                    element.SetAttribute(ValueTag, template.Location);

                    element = GetElement(doc, templateElement, IsDefaultTag);
                    element.SetAttribute(ValueTag, template.IsDefault.ToString());
                }
                // This overwrites the whole file with the merged document; a null path or write
                // error lands in the catch below.
                doc.Save(_configFilePath);
            }
            catch (Exception ex)
            {
                // Failures are only traced, so callers cannot tell that the settings were not
                // written.
                Trace.WriteLine("CylerioSettings::Save: Exception " + ex);
            }
        }
        /// <summary>
        /// Gets the next possible id for a template.
        /// </summary>
        public int GetUniqueTemplateId()
        {
            // Returns the smallest non-negative id not in use, e.g. ids {0, 1, 3} give 2; each
            // step rescans the list.
            var uniqueId = 0;
            while (GetTemplateItem(uniqueId) != null)
            {
                uniqueId++;
            }
            return uniqueId;
        }

        /// <summary>
        /// Gets the next possible id for an output directory.
        /// </summary>
        public int GetUniqueOutputId()
        {
            // Same search over outputs: with ids {1, 2} the first try, 0, is free and is returned.
            var uniqueId = 0;
            while (GetOutputItem(uniqueId) != null)
            {
                uniqueId++;
            }
            return uniqueId;
        }
        /// <summary>
        /// Gets the template with the given id.
        /// </summary>
        /// <param name="id">Id of the template.</param>
        /// <returns>TemplateItem.</returns>		
        public TemplateItem GetTemplateItem(int id)
        {
            // Returns the first template with this id, or null when none matches.
            foreach (var templateItem in _templates)
            {
                if (templateItem.Id == id)
                {
                    return templateItem;
                }
            }
            return null;
        }
    }
}
