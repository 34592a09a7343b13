/*
 * Orders strings through the explicitly implemented generic comparer interface.
 */
using System;
using System.Collections.Generic;

namespace GALRALIX.Controls
{
    public class StringsComparer : IComparer<string>
    {
        #region IComparer Members

        int IComparer<string>.Compare(string x, string y)
        {
            try
            {
                // Uses culture-sensitive comparison; a null x throws, while a null y yields 1.
                return x.CompareTo(y);
            }
            catch ( Exception )
            {
                throw;
            }
        }

        #endregion
    }
}
