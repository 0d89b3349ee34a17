using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Emails
{
    public class EmailComparer : IComparer<Email>
    {
        public int Compare(Email x, Email y)
        {
            if (x == null || x.EmailAddress == null)
            {
                if (y == null || y.EmailAddress == null)
                    return 0;
                return -1;
            }

            if (y == null || y.EmailAddress == null)
                return 1;

            int retval = x.EmailAddress.Length.CompareTo(y.EmailAddress.Length);

            if (retval == 0)
                return x.EmailAddress.CompareTo(y.EmailAddress);
            return retval;
        }
    }
}
