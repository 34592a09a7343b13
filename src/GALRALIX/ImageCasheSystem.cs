/*
 * Keeps thumbnail caches per category, each mapping string image IDs to positions in a 100×100,
 * 32-bit WinForms ImageList. ImageCasheSystem holds one static registry keyed by category, which
 * CreateCashe fills, GetCashe reads and ClearCashesList disposes and empties. A cache fills itself
 * on demand from the storage model's sorter read streams in GetImageById and writes every mapped
 * image back as PNG in FlushCashe. AddImage and Dispose touch the ImageList through
 * CrossThreadOperation on the main form.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using GALRALIX.GUI.MWF;
using System.Drawing;
using Model.Data.Sorter;
using System.Drawing.Imaging;

namespace GALRALIX
{
    public class ImageCasheSystem
    {
        private static Dictionary<CategoryType, ImageCashe> casheList_ = new Dictionary<CategoryType, ImageCashe> ( );

        public static ImageCashe CreateCashe (CategoryType categoryID, Model.Data.Storage.IStorageModel storage)
        {
            ImageCashe cashe = new ImageCashe ( categoryID, storage );
            // Dictionary.Add throws if the category is already registered, so an existing cache
            // must be removed through ClearCashesList before it can be created again.
            casheList_.Add ( categoryID, cashe );
            return cashe;
        }
        public static ImageCashe GetCashe ( CategoryType categoryID )
        {
            // Returns null for a category that was never created or has been cleared.
            if ( casheList_.ContainsKey ( categoryID ) == true ) {
                return casheList_[ categoryID ];
            }
            return null;
        }
        public static void ClearCashesList ( )
        {
            // Each cache is disposed before the registry is emptied, so afterwards GetCashe
            // returns null for every category.
            foreach ( KeyValuePair<CategoryType, ImageCashe> pair in casheList_ ) {
                pair.Value.Dispose ( );
            }
            casheList_.Clear ( );
        }
    }

    public class ImageCashe: IDisposable
    {
        private Model.Data.Storage.IStorageModel model_ = null;
        private CategoryType categoryID_ = CategoryType.Unknown;
        /// <summary>
        /// Maps an image ID to its index in images_; several IDs can share one index when they all
        /// point at the corrupted-image placeholder.
        /// </summary>
        private Dictionary<string, int> imagesRuntime_ = new Dictionary<string, int>();
        private ImageList images_ = new ImageList();
        /// <summary>
        /// A value of -1 means the placeholder image has not yet been added to the list.
        /// </summary>
        private int curruptedImageIndex = -1;

        public ImageCashe ( CategoryType categoryID, Model.Data.Storage.IStorageModel model )
        {
            categoryID_ = categoryID;
            model_ = model;
            images_.ColorDepth = ColorDepth.Depth32Bit;
            images_.ImageSize = new System.Drawing.Size ( 100, 100 );
            images_.TransparentColor = System.Drawing.Color.Transparent;
            curruptedImageIndex = -1;
        }

        #region IDisposable Members

        public void Dispose ( )
        {
            try {
                imagesRuntime_.Clear ( );
                if ( images_ != null ) {
                    // The ImageList is disposed on the main form's thread, and images_ is set to
                    // null, so the cache must not be used after Dispose.
                    CrossThreadOperation.Invoke ( Manager.GUIFactory.MainForm, delegate {
                        images_.Dispose ( );
                        images_ = null;
                    } );
                }
                GC.Collect ( );
            } catch ( Exception e ) {
                System.Diagnostics.Trace.WriteLine ( e.Message, "Exception in disposing ImageCashes imagelist." );
            } finally {
                // Runs in finally, so finalization is suppressed even when disposal throws and
                // only the trace line records the failure.
                GC.SuppressFinalize ( this );
            }
        }

        #endregion

        public void AddImage ( string imageID, Image image )
        {
            // An ID that is already present is ignored, and the first image stored under it stays.
            if ( imagesRuntime_.ContainsKey ( imageID ) == false ) {
                CrossThreadOperation.Invoke ( Manager.GUIFactory.MainForm, delegate {

                    int imageIndex = images_.Images.Add ( image, Color.Transparent );
                    imagesRuntime_.Add ( imageID, imageIndex );
                } );
            }
        }

        /// <summary>
        /// Returns true only when this call stored the placeholder image. For example, the first
        /// corrupted ID "a" adds the image at index n and returns true, while "b" is then mapped to
        /// the same n and returns false; a known ID returns false.
        /// </summary>
        public bool AddCurruptedImage ( string imageID, Image image )
        {
            if ( imagesRuntime_.ContainsKey ( imageID ) == false ) {
                if ( curruptedImageIndex < 0 ) {
                    curruptedImageIndex = images_.Images.Add ( image, Color.Transparent );
                    imagesRuntime_.Add ( imageID, curruptedImageIndex );
                    return true;
                } else {
                    imagesRuntime_.Add ( imageID, curruptedImageIndex );
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Only the ID mapping is removed and the bitmap stays in the ImageList, so the indices
        /// held by other IDs remain valid.
        /// </summary>
        public void DeleteImage ( string imageID )
        {
            if ( imagesRuntime_.ContainsKey ( imageID ) == true ) {
                imagesRuntime_.Remove ( imageID );
            }
        }
        /// <summary>
        /// Returns the cached index, or else reads the image from the sorter stream keyed by the
        /// ID, adds it to the list and records its index.
        /// </summary>
        public int GetImageById ( string id )
        {
            if ( imagesRuntime_.ContainsKey ( id ) == true ) {
                return imagesRuntime_[ id ];
            }

            if ( model_ != null ) {
                System.IO.Stream str = System.IO.Stream.Null;
                try {
                    str = model_.Components.Sorter.GetReadStream ( id.ToString ( ) );
                    Image img = Image.FromStream ( str, false, false );
                    int imageIndex = images_.Images.Add ( img, System.Drawing.Color.Transparent );
                    imagesRuntime_.Add ( id, imageIndex );
                    return imagesRuntime_ [ id ];

                } catch ( Exception e ) {
                    Foundation.Diagnostics.Tracer.WriteLine ( "Exception in FlushCashe {0}", e.Message );
                    Foundation.Diagnostics.Tracer.WriteLine ( "Exception in FlushCashe {0}", e.StackTrace );
                    throw;
                } finally {
                    if ( str != null ) {
                        str.Close ( );
                    }
                }
            }
            // Reached only when the ID is not cached and no storage model was supplied.
            throw new Exception ( "Wrapper in not initialized" );
        }

        /// <summary>
        /// Writes every mapped image as PNG to the sorter write stream for its ID, so an ID that
        /// shares the placeholder gets its own copy. The first failure is rethrown and stops the
        /// remaining writes.
        /// </summary>
        public void FlushCashe ( )
        {
            foreach ( KeyValuePair<string, int> pair in imagesRuntime_ ) {
                System.IO.Stream str = System.IO.Stream.Null;
                try {
                    str = model_.Components.Sorter.GetWriteStream ( pair.Key );
                    using ( System.IO.MemoryStream memStream = new MemoryStream ( ) ) {
                        images_.Images [ pair.Value ].Save ( memStream, ImageFormat.Png );
                        Utils.Utils.Copy ( memStream, str );
                    }
                } catch ( Exception e ) {
                    Foundation.Diagnostics.Tracer.WriteLine ( "Exception in FlushCashe {0}", e.Message );
                    Foundation.Diagnostics.Tracer.WriteLine ( "Exception in FlushCashe {0}", e.StackTrace );
                    throw;
                } finally {
                    // The stream is closed only when GetWriteStream replaced the Stream.Null
                    // placeholder.
                    if ( str != System.IO.Stream.Null ) {
                        str.Close ( );
                    }
                }
            }
        }
        public CategoryType Name
        {
            get { return categoryID_; }
        }
        public ImageList ImageList
        {
            get { return images_; }
        }
    }
}
