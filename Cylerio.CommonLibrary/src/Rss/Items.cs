/*
 * Serializable value type holding one feed entry's date, title, description and link.
 */
namespace Cylerio.CommonLibrary.Rss
{
    using System;

    [Serializable]
    public struct Items
    {
        public DateTime Date;
        public string Title;
        public string Description;
        public string Link;
    }
}
