/*
 * Classifies a stream's content by handing it to the native sorter library and converting the
 * category codes it writes back into a list of DetectInfo results. Check wraps the stream, calls
 * SorterWrapper.GetFileInfo with a fixed ten-slot category buffer, and reads that buffer in order.
 */
using System.Collections.Generic;
using System.IO;
using Utils;
using Model.Data.Sorter;

namespace Detectors
{
    public class MagicDetector : IDetector
    {
        private const int countCategories_ = 10;

        public MagicDetector()
        {
        }

        public List<DetectInfo> Check(Stream stream)
        {
            var wrapperStream = new TransferStream(stream);
            // The wrapper is rewound before its native handle is passed on.
            wrapperStream.Position = 0;
            CategoryType[] categories = new CategoryType[countCategories_];

            var detectID = SorterWrapper.GetFileInfo(wrapperStream.NativeStream, categories);
            var res = new List<DetectInfo>();

            // An unknown first slot yields one UnknownType entry, not an empty list.
            if (categories[0] == CategoryType.UnknownType)
            {
                res.Add(new DetectInfo(detectID, CategoryType.UnknownType, 0, stream.Length));
                return res;
            }

            for (int i = 0; i < countCategories_; ++i)
            {
                // Reading stops at the first code that is zero, negative or UnknownType, so a zero
                // first slot returns an empty list; each entry gets 0 and the stream's length.
                if (categories[i] <= 0 || categories[i] == CategoryType.UnknownType) break;
                res.Add(new DetectInfo(detectID, categories[i], 0, stream.Length));
            }

            return res;
        }
    }
}
