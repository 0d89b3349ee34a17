using System;

namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// An image that an alert can reference. Id is fixed once the image is constructed.
    /// </summary>
    public class AlertImage
    {
        public Int32 Id { get; private set; }
        
        public string Source { get; set; }
        
        /// <param name="id">Id of the image in ASE.</param>
        /// <param name="source">source of the image, this can be embedded images or vector images.</param>
        public AlertImage(Int32 id, string source)
        {
            Id = id;
            Source = source;
        }
    }
}
