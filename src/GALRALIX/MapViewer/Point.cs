namespace GALRALIX.MapViewer
{
    ///<summary>
    /// Point for coordinates geometry
    ///</summary>
    public class Point
    {
        #region Properties

        ///<summary>
        /// Longitude
        ///</summary>
        public double Longitude { get; set; }

        ///<summary>
        /// Latitude
        ///</summary>
        public double Latitude { get; set; }

        /// <summary>
        /// Altitude
        /// </summary>
        public double Altitude { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Longitude comes before latitude in the argument order, so swapped arguments go unnoticed
        /// by the compiler.
        /// </summary>
        public Point(double longitude, double latitude, double altitude)
        {
            this.Longitude = longitude;
            this.Latitude = latitude;
            this.Altitude = altitude;
        }

        #endregion
    }
}
