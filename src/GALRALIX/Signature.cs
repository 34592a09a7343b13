/*
 * Holds a byte pattern and finds its first occurrence in a seekable stream at or after a given
 * position. GetIndex reads the stream in fixed-size chunks, scans each chunk for the pattern's
 * first byte, and checks the remaining bytes in place. Between chunks it steps back one byte less
 * than the pattern length, so a match that crosses a chunk boundary is seen whole. Searching moves
 * the stream's position.
 */
using System;
using System.Linq;
using System.IO;

namespace GALRALIX
{
    public class Signature
    {
        /// <summary>
        /// The constructor stores the caller's array itself, not a copy. GetIndex reads bytes_[0],
        /// so the pattern needs at least one byte.
        /// </summary>
        byte[] bytes_ = new byte[0];

        public Signature(byte[] startBytes)
        {
            bytes_ = startBytes;
        }

        public int Length
        {
            get { return bytes_.Length; }
        }

        /// <summary>
        /// Finds signature position starting from the startPosition
        /// </summary>
        /// <param name="stream">Stream with data of bytes</param>
        /// <param name="startPosition">position to start</param>
        /// <returns>absolute position from started od streams. If not found, returns -1.</returns>
        public long GetIndex(Stream stream, long startPosition)
        {
            // A start at or past the stream's last byte yields -1 without reading.
            if (startPosition >= (stream.Length - 1)) return -1;

            const int TREES_SIZE = 4096;
            byte[] bData = new byte[TREES_SIZE];
            stream.Seek(startPosition, SeekOrigin.Begin);

            while (stream.Position < stream.Length)
            {
                long fragmentStartStreamPosition = stream.Position;                
                int nBytesRead = stream.Read(bData, 0, TREES_SIZE);
                
                int nCurrentByteInArray = 0;
                int foundIndex = Array.IndexOf<byte>(bData, bytes_[0], nCurrentByteInArray, nBytesRead);
                while (foundIndex != -1)
                {                    
                    // A candidate whose full pattern would run past the bytes read is skipped
                    // here, and the overlap seek lets the next chunk test it.
                    if ((foundIndex + bytes_.Length) <= nBytesRead)
                    {
                        bool bMatch = true;
                        for (int i = 1; i < bytes_.Length; i++)
                        {
                            if (bData[i + foundIndex] != bytes_[i])
                            {
                                bMatch = false;
                                break;
                            }
                        }
                        if (bMatch)
                        {
                            // For example, a match at index 10 of a chunk read from position 4093
                            // returns 4103.
                            return (long)foundIndex + fragmentStartStreamPosition;
                        }

                    }

                    nCurrentByteInArray = foundIndex + 1;
                    foundIndex = Array.IndexOf<byte>(bData, bytes_[0], nCurrentByteInArray, nBytesRead - nCurrentByteInArray);

                }

                if (stream.Position == stream.Length)
                {
                    return -1;
                }

                // With a 4-byte pattern, after reading positions 0..4095 the next chunk starts at
                // 4093.
                stream.Seek(-(bytes_.Length -1), SeekOrigin.Current);
            }
            return -1;  
        }

        private bool IsEqualBytes(byte[] bData, int startPosition)
        {
            // Returns false when fewer than Length bytes remain from startPosition.
            if ((bData.Length - startPosition) < bytes_.Length) return false;
            for (int i = 0; i < bytes_.Length; i++)
            {
                if (bData[i + startPosition] != bytes_[i])
                {
                    return false;
                }
            }
            return true;
        }

    }
}
