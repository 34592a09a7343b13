using System.Collections.Generic;

namespace GALRALIX.MapViewer
{
    ///<summary>
    /// Placemark is a main element of kml hierarchy structure
    ///</summary>
    public class Placemark
    {
        #region Properties

        ///<summary>
        /// Placemark's name
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        /// Description string might contain a some html elements
        ///</summary>
        public string Description { get; set; }

        ///<summary>
        /// Timestamp - additional info
        ///</summary>
        public string Timestamp { get; set; }

        ///<summary>
        /// Placemark visibility flag
        ///</summary>
        public bool IsVisible { get; set; }

        ///<summary>
        /// Default placemark visibility flag
        ///</summary>
        public bool IsVisibleDefault { get; set; }

        ///<summary>
        /// Placemark's type folder or not
        ///</summary>
        public bool IsFolder { get; set; }

        ///<summary>
        /// Placemark's coordinates
        ///</summary>
        public List<Point> Coordinates { get; set; }

        ///<summary>
        /// Collection of child elements
        ///</summary>
        public List<Placemark> Childrens { get; set; }

        /// <summary>
        /// Free slot for caller data; nothing here reads it.
        /// </summary>
        public object Tag { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them without checking.
        /// </summary>
        public Placemark()
        {
            Coordinates = new List<Point>();
            Childrens = new List<Placemark>();
        }

        #endregion
    }
}
