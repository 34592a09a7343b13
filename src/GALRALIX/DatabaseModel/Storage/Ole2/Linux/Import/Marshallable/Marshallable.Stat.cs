/*
 * Holds a storage element's name, type and size as a value and turns them into a STATSTG on
 * demand.
 */
using System.Runtime.InteropServices;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import.Marshallable
{
    public struct Stat
    {

        private string name;
        private int type;
        private long cbSize;

        public Stat(string name, int type, long cbSize)
        {
            this.name = name;
            this.type = type;
            this.cbSize = cbSize;
        }

        public STATSTG STATSTG
        {
            // Each read builds a new STATSTG, and fields other than these three keep their
            // defaults.
            get {
                return new STATSTG()
                {
                    pwcsName = this.name,
                    type = this.type,
                    cbSize = this.cbSize
                };
            }
        }
    }
}
