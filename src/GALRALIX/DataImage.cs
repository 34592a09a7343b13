/*
 * Collects the images found in a stream by running five signature loaders over it in a fixed
 * order: JPEG, GIF, PNG, TIF, then BMP. The results are joined into one list, which Items exposes.
 */
using System.Collections.Generic;
using System.IO;

namespace GALRALIX
{
    public class DataImage
    {
        private List<MagicSorter.ImageInfo> items_;

        public DataImage(Stream stream)
        {
            SimpleSignatureLoader[] loaders = new SimpleSignatureLoader[]
            {
                new JPEGLoader(),
                new GIFLoader(),
                new PNGLoader(),
                new TIFLoader(),
                new BMPLoader()
            };

            items_ = new List<MagicSorter.ImageInfo>();
            // Results stay grouped by loader in array order. All loaders read the same stream
            // object, and overlaps between loaders are kept.
            for (int i = 0; i < loaders.Length; i++)
            {
                List<MagicSorter.ImageInfo> found = loaders[i].GetImages(stream);
                foreach (MagicSorter.ImageInfo info in found)
                {
                    items_.Add(info);
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller's changes to it change this object.
        /// </summary>
        public List<MagicSorter.ImageInfo> Items
        {
            get
            {
                return items_;
            }
        }
    }
}
