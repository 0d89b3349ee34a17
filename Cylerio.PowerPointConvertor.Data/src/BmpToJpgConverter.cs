using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Cylerio.PowerPointConvertor.Data
{
    /// <summary>
    /// Class to convert bmp files to jpg files
    /// </summary>
    public class BmpToJpgConverter
    {

        ///<summary>
        /// Takes the path to the bmp that has to be converted to a jpg.
        ///</summary>
        public void BmpToJpg(string bmpUrl, long imageQuality)
        {
            //Define image encoder
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();

            //Set JPEG Image quality parameters
            EncoderParameters encoderParameters = new EncoderParameters(1);
            EncoderParameter encoderParameter;
            // JPEG quality runs from 0 to 100, where higher values give larger files with less
            // loss.
            encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, imageQuality);
            encoderParameters.Param[0] = encoderParameter;
            try
            {
                Bitmap bmpImage= new Bitmap(bmpUrl);
                // Only the last three characters are rewritten, so "bmp" elsewhere in the path
                // stays: "C:\bmp\s1.bmp" becomes "C:\bmp\s1.jpg".
                string imagePathFormat = bmpUrl.Substring(0, bmpUrl.Length - 3) + bmpUrl.Substring(bmpUrl.Length - 3, 3).ToLowerInvariant().Replace("bmp", "jpg");

                bmpImage.Save(imagePathFormat, imageEncoders[1], encoderParameters);
                // The bitmap holds a lock on its source file until disposed, so the delete must
                // come after this.
                bmpImage.Dispose();
                File.Delete(bmpUrl);
            }
            catch (ArgumentException aex)
            {
                // The Bitmap constructor reports a missing or unreadable file as
                // ArgumentException.
                throw new FileNotFoundException("Source file not found", aex);
            }
            catch(IOException ioEx)
            {
                throw new FileNotFoundException("Error deleting source file", ioEx);
            }
            catch {
                throw new Exception("Converter error");
            }
        }
    }
}
