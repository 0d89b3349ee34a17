/*
 * Collects e-mails built from loosely typed input, keeping at most one entry for each exact
 * address.
 */
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.DataModel.Emails
{
    public class EmailList : IEmailList
    {
        private readonly List<Email> _emailList = new List<Email>();
        public List<Email> EmailList1 => _emailList;


        /// <summary>
        /// Strings pass through Convertor.TrimPhpDotNetUtf8 and coordinates through
        /// GetNullableDouble. The resulting Email has id 0 and group -1, with no radius, user or
        /// identifier. An address already in the list, compared case-sensitively, is dropped
        /// silently, and the method returns true either way.
        /// </summary>
        public bool AddEmail(string description, string emailAddress, object oLatitude, object oLongitude, string countryCode, string languageCode)
        {
            description = Convertor.TrimPhpDotNetUtf8(description);
            emailAddress = Convertor.TrimPhpDotNetUtf8(emailAddress);

            var latitude = Convertor.GetNullableDouble(oLatitude);
            var longitude = Convertor.GetNullableDouble(oLongitude);
            countryCode = Convertor.TrimPhpDotNetUtf8(countryCode);
            languageCode = Convertor.TrimPhpDotNetUtf8(languageCode);

            var email = new Email(0, latitude, longitude, null, description, countryCode, languageCode, -1, null, emailAddress, null, null);

            var alreadyPresent = false;

            foreach (var mail in _emailList)
            {
                if (mail.EmailAddress == email.EmailAddress)
                {
                    alreadyPresent = true;
                }
            }

            if (!alreadyPresent)
            {
                _emailList.Add(email);
            }

            return true;
        }
    }
}
