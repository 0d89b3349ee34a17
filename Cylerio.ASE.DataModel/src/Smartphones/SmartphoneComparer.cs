/*
 * Orders smartphones by unique identifier length and then by string comparison, so "9" sorts
 * before "10". A null smartphone or identifier comes first, and two such compare equal.
 */
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class SmartphoneComparer : IComparer<Smartphone>
    {
        public int Compare(Smartphone x, Smartphone y)
        {
            if (x == null || x.UniqueIdentifier == null)
            {
                if (y == null || y.UniqueIdentifier == null)
                    return 0;
                return -1;
            }

            if (y == null || y.UniqueIdentifier == null)
                return 1;

            int retval = x.UniqueIdentifier.Length.CompareTo(y.UniqueIdentifier.Length);

            if (retval != 0)
                return retval;

            return x.UniqueIdentifier.CompareTo(y.UniqueIdentifier);
        }
    }
}
