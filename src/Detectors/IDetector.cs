/*
 * Defines the contract for detectors that turn a stream into detection results.
 */
using System.Collections.Generic;
using System.IO;
using Model.Data.Sorter;

namespace Detectors
{
    public interface IDetector
    {
        List<DetectInfo> Check(Stream stream);
    }
}
