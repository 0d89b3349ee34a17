/*
 * Records one reported position of a smartphone at a point in time, linked to it by SmartphoneId.
 */
using System;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class SmartphoneLocationHistory
    {
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public int SmartphoneId
        {
            get { return _smartphoneId; }
            set { _smartphoneId = value; }
        }
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        public DateTime LocationDateTime
        {
            get { return _locationDateTime; }
            set { _locationDateTime = value; }
        }

        /// <summary>
        /// Id comes last among the arguments, unlike the property order. Coordinates are plain
        /// doubles, so an entry always carries a position, unlike the nullable coordinates of
        /// output objects.
        /// </summary>
        public SmartphoneLocationHistory(int smartphoneId, double latitude, double longitude, DateTime locationDateTime, int id)
        {
            _smartphoneId = smartphoneId;
            _latitude = latitude;
            _longitude = longitude;
            _locationDateTime = locationDateTime;
            _id = id;
        }

        /// <summary>
        /// Leaves every field at its default, including DateTime.MinValue for the time, so the
        /// entry can be filled through the setters.
        /// </summary>
        public SmartphoneLocationHistory()
        {
        }

        private int _id;
        private int _smartphoneId;
        private double _latitude;
        private double _longitude;
        private DateTime _locationDateTime;
    }
}
