namespace CyleRio.PowerPointConvertor.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using CommonLibrary.EventArgsCollection;
    using CommonLibrary.Logging;
    using Interop.NpScriptServer;
    using Microsoft.Office.Interop.PowerPoint;
    using Shell32;
    using UI;

    /// <summary>
    /// PowerPoint convertor
    /// </summary>
    public class PowerPointConvertor
    {
        #region Static Members

        /// <summary>
        /// Name for the image.
        /// </summary>
        private const string NameImage = "Bimage";

        /// <summary>
        /// Folder for Cylerio PowerPoint Publisher specific data.
        /// </summary>
        private const string CylerioFolderName = @"Cylerio\PowerPointPublisher";

        /// <summary>
        /// Folder for optional Cylerio templates.
        /// </summary>
        private const string TemplatesFolderName = "Templates";

        /// <summary>
        /// Temporary folder for working files.
        /// </summary>
        private const string TempFolderName = "Temp";

        #endregion

        #region Members

        /// <summary>
        /// PowerPoint Application.
        /// </summary>
        private Microsoft.Office.Interop.PowerPoint.Application _application;

        /// <summary>
        /// Progress bar form for process.
        /// </summary>
        private ProgressForm _form;

        /// <summary>
        /// Absolute path to the application data folder.
        /// </summary>
        private readonly string _appDataFolder;

        /// <summary>
        /// Absolute path to the templates folder.
        /// </summary>
        private readonly string _templatesFolder;

        /// <summary>
        /// Absolute path to the temp folder.
        /// </summary>
        private readonly string _tempFolder;
        #endregion

        #region Events

        /// <summary>
        /// Event for when the Output Items are changed.
        /// </summary>
        public event EventHandler<ListChangedEventArgs<OutputItem>> OutputItemListChanged;

        #endregion

        /// <summary>
        /// Gets Settings.
        /// </summary>
        public CylerioSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Holds the text of the most recent failure. It is not cleared on success, so it is only
        /// meaningful after a false or null result.
        /// </summary>
        public string ErrorMessage;

        /// <summary>
        /// To store FileNames
        /// </summary>
        private List<string> _fileNameGuidList = new List<string>();

        /// <summary>
        /// To store the transitions
        /// </summary>
        public readonly List<string> TransitionList = new List<string>();

        /// <summary>
        /// Cylerio settings.
        /// </summary>
        private readonly CylerioSettings _settings;

        #region Methods

        /// <summary>
        /// Constructor for the PowerPoint Convertor
        /// </summary>
        /// <param name="appDataFolder">The app data folder</param>        
        public PowerPointConvertor(string appDataFolder)
        {
            // Any failure here is only logged. The object is still built, and TransitionList may
            // be left empty or partly filled.
            try
            {
                this._appDataFolder = Path.Combine(appDataFolder, CylerioFolderName);
                this.CreateFolder(this._appDataFolder);
                this._templatesFolder = Path.Combine(this._appDataFolder, TemplatesFolderName);
                this.CreateFolder(this._templatesFolder);
                this._tempFolder = Path.Combine(this._appDataFolder, TempFolderName);
                this.CreateFolder(this._tempFolder);
                this._settings = new CylerioSettings(this._appDataFolder);

                // Get available transitions from NpScriptServer
                Type npChannelFactoryType = Type.GetTypeFromCLSID(new Guid("8463665B-50D7-42C4-B7C8-099951389544"));
                var npChannelFactory = (CNpChannelFactory)Activator.CreateInstance(npChannelFactoryType);
                uint iterHandle;
                object temp;

                // Effects are read through a first/next iterator handle. Values that are empty or
                // not strings are skipped.
                if (npChannelFactory.GetFirstEffect(out iterHandle, out temp))
                {
                    string effect = temp as string;
                    if (!string.IsNullOrEmpty(effect))
                    {
                        this.TransitionList.Add(effect);
                    }

                    while (npChannelFactory.GetNextEffect(iterHandle, out temp))
                    {
                        effect = temp as string;
                        if (!string.IsNullOrEmpty(effect))
                        {
                            this.TransitionList.Add(effect);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Register an running instance of PowerPoint.
        /// </summary>
        /// <param name="application">Application to register</param>
        public void RegisterApplication(Microsoft.Office.Interop.PowerPoint.Application application)
        {
            this._application = application;
        }

        /// <summary>
        /// Convert the PowerPoint.
        /// </summary>
        /// <param name="withPopup">Specifies if Alert option should be set (only for Live)</param>
        /// <param name="form">Progress bar form</param>
        /// <param name="outputItem">The downloaded file</param>
        /// <returns>Indicating success</returns>
        public bool ConvertPresentation(bool withPopup, ProgressForm form, OutputItem outputItem)
        {
            try
            {
                if (this._application == null)
                {
                    this.ErrorMessage = "PowerPoint Application is not started!";
                    return false;
                }

                Presentations presentations = this._application.Presentations;
                // A null collection and an empty collection are both rejected with the same
                // message.
                if ((presentations == null) || (presentations.Count < 1))
                {
                    this.ErrorMessage = "No presentations loaded!";
                    return false;
                }

                if (outputItem == null)
                {
                    this.ErrorMessage = "Output is invalid!";
                    return false;
                }

                this._form = form;
                if (form != null)
                {
                    form.Show();
                    form.ProgressBar.Minimum = 0;
                    form.ProgressBar.Step = 1;
                    // The progress bar maximum is the slide count, and WriteSlides performs one
                    // step per exported slide.
                    form.ProgressBar.Maximum = this._application.ActivePresentation.Slides.Count;
                }

                bool converted;
                try
                {
                    // recreate temp folder in local file system
                    if (CreateFolder(this._tempFolder) == false)
                    {
                        return false;
                    }

                    // clean all files in local temp folder
                    DeleteFilesFromFolder(this._tempFolder, @"*.*");

                    // recreate publish folder
                    if (CreateFolder(outputItem.Location) == false)
                    {
                        return false;
                    }

                    // remove all image files
                    DeletePreviousImages(outputItem.Location);

                    // write index file
                    // write .chn file
                    string templateFile = Path.Combine(this._templatesFolder, outputItem.TemplateItem.Location);
                    // The channel file must be written before the slides. WriteChnFile fills
                    // _fileNameGuidList, and WriteSlides reads that list by slide position to name
                    // each JPEG. Reversing the order would leave the images unmatched to the paths
                    // stored in the channel.
                    converted = this.WriteChnFile(this._application.ActivePresentation, withPopup, outputItem.Location, templateFile);
                    if (converted)
                    {
                        // write images
                        converted = this.WriteSlides(
                            this._application.ActivePresentation, this._tempFolder, outputItem.Location);
                    }
                }
                finally
                {
                    // The progress form is closed on every path out of the conversion, including
                    // the early returns when a folder cannot be created.
                    if (form != null)
                    {
                        form.Close();
                    }
                }

                return converted;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// Add a new template.
        /// </summary>
        /// <param name="templateLocation">Template to add.</param>
        /// <returns>Template Item</returns>
        public TemplateItem AddTemplate(string templateLocation)
        {
            try
            {
                string indexChn = "index.chn";
                string templateName = Path.GetFileNameWithoutExtension(templateLocation);
                
                // get unique template id
                int templateId = this.Settings.GetUniqueTemplateId();
                
                // create template directory name
                string templateFolder = Path.Combine(_templatesFolder, templateId.ToString());    
            
                // create template zip name
                string templateZip = Path.Combine(_tempFolder, templateId + @".zip");

                // copy template to local temp folder
                File.Copy(templateLocation, templateZip, true);

                // unzip to temp templates folder
                try
                {
                    // create shellclass to extract data
                    Shell32.Shell shellClass = (Shell32.Shell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000")));                    
                    Shell32.Folder fromDir = shellClass.NameSpace(templateZip);
                    Shell32.Folder toDir = shellClass.NameSpace(_templatesFolder);
                    bool isDirExist = true;
                    
                    if (fromDir.Items().Count > 0)
                    {
                        // get chn subfolder name
                        foreach (FolderItem item in fromDir.Items())
                        {
                            // A zip with only folders at its root is taken to wrap the template in
                            // a subfolder. When there are several folders, the last one seen gives
                            // the name. A single file at the root switches to copying everything
                            // straight into a new folder named by the template id.
                            if (item.IsFolder == true)
                            {
                                DirectoryInfo dir = new DirectoryInfo(item.Path);
                                templateName = dir.Name;
                            }
                            else
                            {
                                isDirExist = false;
                            }
                        }

                        // no folder exist
                        if (!isDirExist)
                        {
                            System.IO.Directory.CreateDirectory(templateFolder); 

                            toDir = shellClass.NameSpace(templateFolder);
                        }
                        foreach (FolderItem item in fromDir.Items())
                        {
                            // These are the Shell copy flags 4 + 16 + 1024 = 1044: no progress
                            // dialog, "yes to all" for prompts, and no error UI. Together they
                            // keep the unzip silent.
                            toDir.CopyHere(item, 4 + 16 + 1024);
                        }
                    }
                    
                    // rename root folder name to template id                              
                    if (isDirExist)
                    {
                        // The extracted root folder is renamed to the template id, so every
                        // template ends up under Templates\<id> whichever layout the zip had.
                        System.IO.Directory.Move(Path.Combine(_templatesFolder, templateName), templateFolder);
                    }

                    // get the chn file to display                    
                    DirectoryInfo dirInfo = new DirectoryInfo(templateFolder);
                    // The first .chn file found becomes the template's channel file. When there is
                    // none, the default "index.chn" name is kept.
                    FileInfo[] fileInfoArr = dirInfo.GetFiles(@"*.chn");
                    if (fileInfoArr.Length > 0)
                    {
                        indexChn = fileInfoArr[0].Name;
                    }
                }
                finally
                {   
                    // delete zip anyway
                    if (File.Exists(templateZip))
                    {
                        File.Delete(templateZip);
                    }
                }

                // add chn to config

                // templates
                templateName = Path.GetFileNameWithoutExtension(templateLocation);
                // The stored location is relative to the templates folder, as "<id>\<chn file>".
                // ConvertPresentation and RemoveTemplate both rebuild the full path from it.
                string templateLocationInSetting = Path.Combine(templateId.ToString(), indexChn);
                TemplateItem templateItem = new TemplateItem(templateId, templateName, templateLocationInSetting, false);
                this.Settings.Templates.Add(templateItem);
                
                return templateItem;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                this.ErrorMessage = e.Message;
            }

            return null;
        }

        public bool RemoveTemplate(TemplateItem templateItem)
        {
            try
            {
                string templateFolder = Path.Combine(_templatesFolder, templateItem.Location);
                string dir = Path.GetDirectoryName(templateFolder);
                
                // delete template folder
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }

                // remove template settings from xml file                
                this.Settings.Templates.Remove(templateItem);

                // update output items
                TemplateItem tItem = this.Settings.GetTemplateItem(0);
                List<OutputItem> updatedOutputItems = new List<OutputItem>();

                if (tItem != null)
                {
                    foreach (OutputItem item in this.Settings.OutputItems)
                    {
                        if (item.TemplateId == templateItem.Id)
                        {
                            item.TemplateItem = tItem;
                            updatedOutputItems.Add(item);
                        }
                    }

                    // Listeners are notified only when at least one output item was reassigned.
                    if (updatedOutputItems.Count > 0)
                    {
                        this.OnOutputItemListChanged(new ListChangedEventArgs<OutputItem>(updatedOutputItems, ListChangedType.ItemChanged));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                this.ErrorMessage = e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Fires when the OutputItemList is changed.
        /// </summary>
        /// <param name="args">Arguments.</param>
        private void OnOutputItemListChanged(ListChangedEventArgs<OutputItem> args)
        {
            // The null check keeps raising the event harmless when nobody has subscribed.
            if (this.OutputItemListChanged != null)
            {
                this.OutputItemListChanged(this, args);
            }
        }

        /// <summary>
        /// Create folder.
        /// </summary>
        /// <param name="folderName">Folder name.</param>
        /// <returns>Result of create folder</returns>
        private bool CreateFolder(string folderName)
        {
            try
            {
                // On failure this logs the error, records the message in ErrorMessage and returns
                // false instead of throwing.
                if (Directory.Exists(folderName) == false)
                {
                    Directory.CreateDirectory(folderName);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                this.ErrorMessage = e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete previous to save bandwith.
        /// </summary>
        /// <param name="folder">Folder name</param>
        private static void DeletePreviousImages(string folder)
        {
            DeleteFilesFromFolder(folder, NameImage + @"*.*");
        }

        /// <summary>
        /// Delete any file based on the searchPattern inside folder.
        /// </summary>
        /// <param name="folder">Folder name.</param>
        /// <param name="searchPattern">Pattern to delete.</param>
        private static void DeleteFilesFromFolder(string folder, string searchPattern)
        {
            try
            {
                // Errors while listing or deleting are logged and swallowed, so a failed cleanup
                // does not stop the conversion.
                string[] fileNames = Directory.GetFiles(folder, searchPattern);
                foreach (string fileName in fileNames)
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Write the chn IE NpScript settings file.
        /// </summary>
        /// <param name="presentation">PowerPoint presentation document.</param>
        /// <param name="withPopup">Show popup setting.</param>
        /// <param name="folder">Folder to save the chn file.</param>
        /// <param name="templateFile">Template file to use for conversation</param>
        /// <returns>Result of writing chn file.</returns>        
        private bool WriteChnFile(_Presentation presentation, bool withPopup, string folder, string templateFile)
        {
            bool result = true;

            if ((presentation == null) || (this._settings == null))
            {
                return false;
            }

            try
            {
                int slideCount = presentation.Slides.Count;

                // create chn index file via CLSID {8463665B-50D7-42C4-B7C8-099951389544} 
                Type npChannelFactoryType = Type.GetTypeFromCLSID(new Guid("8463665B-50D7-42C4-B7C8-099951389544"));
                var npChannelFactory = (CNpChannelFactory)Activator.CreateInstance(npChannelFactoryType);
                // The index channel is always named index.chn and sits in the output folder, next
                // to the images.
                uint handle = npChannelFactory.CreateChannel(folder + @"\index.chn");
                this._fileNameGuidList = new List<string>();

                // add slides
                for (int i = 0; i < slideCount; ++i)
                {
                    //  load chn template
                    uint localChannel = npChannelFactory.OpenChannel(templateFile);

                    //  get the first slide (in AND as a source)
                    uint slide = npChannelFactory.GetSlide(localChannel, 0);

                    // set slide name id                    
                    npChannelFactory.SetSlideId(slide, (uint)(i + 1));

                    // set slide and image                    
                    uint slideObject = npChannelFactory.SelectSlideObjectByFilename(slide, "[PPT_image]");
                    uint imageId = 0;
                    // The image id read from the template object is passed back when the new image
                    // location is set.
                    npChannelFactory.GetImagePosition(slideObject, out imageId);
                    Guid g = System.Guid.NewGuid(); // create random file name
                    this._fileNameGuidList.Add(g.ToString());
                    npChannelFactory.SetImageLocation2(slideObject, folder + @"\" + NameImage + this._fileNameGuidList[i] + ".jpg", imageId, true, false, false);

                    // set transition
                    if (this._settings.Transition != string.Empty)
                    {
                        uint slideSelf = npChannelFactory.SelectSlideObjectById(slide, 0);
                        npChannelFactory.SetEffect(slideSelf, this._settings.Transition);
                    }

                    // set time to display
                    if (this._settings.DisplayTime != 0)
                    {
                        npChannelFactory.SetDuration(slide, (uint)this._settings.DisplayTime);
                    }

                    // set the with popup option
                    if (this._settings.ShowRedBorder)
                    {
                        // The alert is set only when both the red-border setting and withPopup are
                        // on.
                        if (withPopup)
                        {
                            npChannelFactory.SetAlert(slide, true);
                        }
                    }

                    // set priority
                    npChannelFactory.SetPriority(slide, withPopup ? (uint)10 : (uint)5);

                    // save first slide to index channel
                    npChannelFactory.AddSlide(handle, slide);

                    // close local copy of template channel
                    npChannelFactory.CloseChannel(localChannel);
                }

                // finish index chn file
                npChannelFactory.PublishChannelWithClearPublishFolderOption(handle, false);
                npChannelFactory.CloseChannel(handle);
            }
            catch (Exception ex)
            {
                result = false;
                ErrorMessage = ex.Message;

                Logger.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Using exports to save slides into images at Publish folder.
        /// </summary>
        /// <param name="presentation">PowerPointer presentation document.</param>
        /// <param name="workFolder">Local temporary folder.</param>
        /// <param name="folder">Publish folder.</param>
        /// <returns>Result of converting.</returns>
        private bool WriteSlides(_Presentation presentation, string workFolder, string folder)
        {
            bool result = true;

            if ((presentation == null) || (this._settings == null))
            {
                return false;
            }

            try
            {
                // the export scale with reference to slide size                
                int width = Convert.ToInt32(presentation.PageSetup.SlideWidth) * 8 / 3;
                int height = Convert.ToInt32(presentation.PageSetup.SlideHeight) * 8 / 3;

                var converter = new BmpToJpgConverter();

                // each slide
                int i = 0;
                string imageFileName, bmpFile;
                foreach (Slide slide in presentation.Slides)
                {
                    if (this._form != null)
                    {
                        this._form.Text = "Converting slide " + slide.SlideIndex;
                    }

                    imageFileName = string.Empty;
                    // Image names are matched to slides by position: slide i uses the i-th GUID
                    // that WriteChnFile stored in the channel. The counter only advances while the
                    // list still has entries.
                    if (this._fileNameGuidList.Count > i)
                    {
                        imageFileName = NameImage + this._fileNameGuidList[i];
                        i++;
                    }

                    // Save to local temporary folder as images
                    bmpFile = workFolder + @"\" + imageFileName + ".bmp";
                    slide.Export(bmpFile, "BMP", width, height);
                    
                    // copy to Publish folder
                    converter.BmpToJpg(workFolder + @"\" + imageFileName + ".bmp", this._settings.ImageQuality);
                    // BmpToJpg is expected to write the JPEG beside the BMP in the work folder.
                    // The JPEG is copied into the publish folder, overwriting any file of the same
                    // name, and the temp copy is then deleted.
                    File.Copy(workFolder + @"\" + imageFileName + ".jpg", folder + @"\" + imageFileName + ".jpg", true);
                    
                    // delete from local temporary folder
                    File.Delete(workFolder + @"\" + imageFileName + ".jpg");
                    if (this._form != null)
                    {
                        this._form.ProgressBar.PerformStep();
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                ErrorMessage = ex.Message;

                Logger.LogException(ex);
            }

            return result;
        }

        #endregion
    }
}
