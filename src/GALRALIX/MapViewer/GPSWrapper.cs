/*
 * Loads a .gps map by passing the stream through a Blowfish stream into the KML loader, then trims
 * trailing padding from the loaded data.
 */
using System.IO;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace GALRALIX.MapViewer
{
    public class GPSWrapper : KMLWrapper
    {
        public override bool Load(Stream stream, ProgressCallback callback)
        {
            // key placeholder
            Blowfish bf = new Blowfish(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            BlowfishStream blfStream = new BlowfishStream(stream, bf, BlowfishStream.Target.Encrypted);

            if (false == base.Load(blfStream, callback))
            {
                return false;
            }

            // The last byte gives the padding length, and when it is at most 8 that many bytes are
            // cut. E.g. a final byte of 3 turns 104 bytes into 101, while 0 cuts nothing. Position
            // then returns to the start for later reads.
            Data.Position = Data.Length - 1;
            int padding = Data.ReadByte();

            if (padding <= 8)
            {
                Data.SetLength(Data.Length - padding);
            }
            
            Data.Position = 0;

            return true;
        }
    }
}
