using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Text;

namespace Cylerio.CommonLibrary.Logging
{
    /// <summary>
    /// Summary description for CylerioTextWriterTraceListener.
    /// Fix yyyy MMM dd bug in TextWriterTraceListener
    /// </summary>
    public class CylerioTextWriterTraceListener : TraceListener
    {
        /// <summary>
        /// The constructors set either fileName or writer. A file target is opened lazily by
        /// EnsureWriter on the first output.
        /// </summary>
        private string fileName;
        private TextWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class.
        /// </summary>
        public CylerioTextWriterTraceListener()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class using the stream as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="stream">A <see cref="T:System.IO.Stream" /> that represents the stream the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> writes to.</param>
        public CylerioTextWriterTraceListener(Stream stream) : this(stream, string.Empty)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class using the writer as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="writer">A <see cref="T:System.IO.TextWriter" /> that receives the debugging and tracing output.</param>
        public CylerioTextWriterTraceListener(TextWriter writer) : this(writer, string.Empty)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class with the specified name and using the stream as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="stream">A <see cref="T:System.IO.Stream" /> that represents the stream the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> writes to.</param>
        /// <param name="name">The name of the new instance.</param>
        public CylerioTextWriterTraceListener(Stream stream, string name) : base(name)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // The listener now owns this StreamWriter, and Close closes it together with the given
            // stream.
            this.writer = new StreamWriter(stream);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class with the specified name and using the writer as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="writer">A <see cref="T:System.IO.TextWriter" /> that receives the debugging and tracing output.</param>
        /// <param name="name">The name of the new instance.</param>
        public CylerioTextWriterTraceListener(TextWriter writer, string name) : base(name)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            this.writer = writer;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class, using the specified file as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="fileName">The name of the file the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> writes to.</param>
        public CylerioTextWriterTraceListener(string fileName)
        {
            // MungeFileName reads fileName[0], so the name must be non-empty.
            this.fileName = MungeFileName(fileName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> class, using the specified file as the recipient of the debugging and tracing output.
        /// </summary>
        /// <param name="fileName">The name of the file the <see cref="T:System.Diagnostics.TextWriterTraceListener" /> writes to.</param>
        /// <param name="name">The name of the new instance.</param>
        public CylerioTextWriterTraceListener(string fileName, string name) : base(name)
        {
            this.fileName = MungeFileName(fileName);
        }

        /// <summary>
        /// Gets or sets the text writer that receives the tracing or debugging output.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.IO.TextWriter" /> that represents the writer that receives the tracing or debugging output.
        /// </returns>
        public TextWriter Writer
        {
            get
            {
                // Reading the property may open the file. It returns null if the file could not be
                // opened.
                EnsureWriter();
                return writer;
            }
            set
            {
                // The previous writer is not closed here; whoever supplied it keeps ownership of
                // it.
                writer = value;
            }
        }

        /// <summary>
        /// When overridden in a derived class, closes the <see cref="P:System.Diagnostics.TextWriterTraceListener.Writer" /> so that it no longer receives tracing or debugging output.
        /// </summary>
        public override void Close()
        {
            if (writer != null)
            {
                writer.Close();
            }
            // fileName is kept, so a later write to a file-based listener reopens the file in
            // append mode. A stream-based listener stays silent after Close.
            writer = null;
        }

        /// <summary>
        /// Flushes the output buffer for the <see cref="P:System.Diagnostics.TextWriterTraceListener.Writer" />.
        /// </summary>
        public override void Flush()
        {
            if (EnsureWriter())
            {
                writer.Flush();
            }
        }

        /// <summary>
        /// Writes a message to this instance's <see cref="P:System.Diagnostics.TextWriterTraceListener.Writer" />.
        /// </summary>
        /// <param name="message">A message to write.</param>
        public override void Write(string message)
        {
            if (EnsureWriter())
            {
                // NeedIndent is set by WriteLine, so indentation goes only at the start of a line.
                // Consecutive Write calls continue on the same line.
                if (NeedIndent)
                {
                    WriteIndent();
                }

                writer.Write(message);
            }
        }

        /// <summary>
        /// Writes a message to this instance's <see cref="P:System.Diagnostics.TextWriterTraceListener.Writer" /> followed by a line terminator. The default line terminator is a carriage return followed by a line feed (\r\n).
        /// </summary>
        /// <param name="message">A message to write.</param>
        public override void WriteLine(string message)
        {
            if (EnsureWriter())
            {
                if (NeedIndent)
                {
                    WriteIndent();
                }

                writer.WriteLine(message);
                NeedIndent = true;
            }
        }

        /// <summary>
        /// Performs the attempt to close the underlying datastore.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
                Close();
            }
        }

        private static Encoding GetEncodingWithFallback(Encoding encoding)
        {
            // Clone it and set the "fallback" encoding so that
            // unmappable characters are resolved as '?' rather
            // than being escaped.

            Encoding fallbackEncoding = (Encoding) encoding.Clone();

            // Replacement fallback writes "?" for characters that cannot be encoded instead of
            // throwing.
            fallbackEncoding.EncoderFallback = EncoderFallback.ReplacementFallback;
            fallbackEncoding.DecoderFallback = DecoderFallback.ReplacementFallback;

            return fallbackEncoding;
        }

        /// <summary>
        /// A relative name is rebased onto the directory of the config file that declares
        /// system.diagnostics. For example, "logs\trace.log" with the config in C:\App gives
        /// C:\App\logs\trace.log. Rooted names are returned unchanged. Without the section or its
        /// source, the name stays relative and GetFullPath later resolves it against the current
        /// directory.
        /// </summary>
        private static string MungeFileName(string fileName)
        {
            string destinationFileName = fileName;

            // need to check for full path otherwise it will fail
            // under medium trust as we cannot discover the application
            // directory.
            if (fileName[0] != Path.DirectorySeparatorChar
                && fileName[0] != Path.AltDirectorySeparatorChar
                && !Path.IsPathRooted(fileName))
            {
                ConfigurationSection configSection = 
                    (ConfigurationSection)ConfigurationManager.GetSection("system.diagnostics");

                if (configSection != null)
                {
                    // Path is relative, get the Configuration object and
                    // reference the Evidence to get the location of config file
                    string configFileName = configSection.ElementInformation.Source;

                    if (!string.IsNullOrEmpty(configFileName))
                    {
                        // Get the directory where the config file lives, and append the
                        // relative path of the log file.  This is relative to the exe file.
                        string directory = Path.GetDirectoryName(configFileName);
                        if (directory != null)
                        {
                            destinationFileName = Path.Combine(directory, fileName);
                        }
                    }
                }
            }
            return destinationFileName;
        }

        /// <summary>
        /// Returns true only when writer can be used. An open failure other than the one
        /// IOException retry clears fileName, so later calls return false at once without trying
        /// again.
        /// </summary>
        private bool EnsureWriter()
        {
            bool ret = true;
            if (writer == null)
            {
                ret = false;

                // StreamWriter by default uses an Encoding that has an encoder fallback
                // of new EncoderReplacementFallback( "?" ), which means that invalid
                // sequences are replaced with "?"
                if (fileName == null)
                {
                    return ret;
                }

                // Do not use Encoding.Default before it is fixed
                var encoding = GetEncodingWithFallback(new
                    UTF8Encoding(false)
                );

                // Absolute path
                string fullPath = Path.GetFullPath(fileName);
                string directory = Path.GetDirectoryName(fullPath);
                string fileNameOnly = Path.GetFileName(fullPath);

                // Write will try twice in case the file cannot be opened,
                // the second time with a new unique file name.
                for (int i = 0; i < 2; i++)
                {
                    try
                    {
                        // append is true, so an existing log keeps its content; 4096 is the buffer
                        // size in characters.
                        writer = new StreamWriter(fullPath,
                            true, encoding,
                            4096
                        );
                        ret = true;
                    }
                    catch (IOException)
                    {
                        // Sharing violation on path, we need to re-map to a non-existent
                        // path.
                        fileNameOnly = Guid.NewGuid().ToString() + fileNameOnly;
                        // An IOException, for example when another process holds the file,
                        // triggers a single retry under "<new guid>" + the original name in the
                        // same directory. If that also fails, the loop ends with ret false.
                        fullPath = Path.Combine(directory, fileNameOnly);
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // No access rights
                    }
                    catch (Exception)
                    {
                        // we ignore other exceptions
                    }
                    // Exit loop if the stream writer was initialized or cannot be
                    break;
                }
                if (!ret)
                {
                    // With fileName cleared, every later Write, WriteLine and Flush on this
                    // listener does nothing.
                    fileName = null;
                }
            }
            return ret;
        }

    }
}
