/*
 * Holds a license record (key, product, client, expiration date and a 31-character binary options
 * string), reads and writes it as license.txt beside the executing assembly, and checks it. Load
 * or the setters fill the fields. ValidateLicenseKey then recomputes the key through
 * Crypto.GenerateLicenseKey, checks product, date and required options, and stores the combined
 * flags in Status. The static helpers read the date and options straight from the key text, and
 * RunTimeCheck caches the key's date for the process.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Cylerio.CommonLibrary.BaseConversion;
using Cylerio.CommonLibrary.Crypto;

namespace Cylerio.CommonLibrary.Licensing
{
    public class License
    {
        public string Product
        {
            get { return _product; }
            set
            {
                // Each data setter resets Status, so a flag from an earlier ValidateLicenseKey
                // call never outlives a change to the data it was computed from.
                Status = LicenseStatus.Unknown;
                _product = value;
            }
        }

        public string Client
        {
            get { return _client; }
            set
            {
                Status = LicenseStatus.Unknown;
                _client = value;
            }
        }

        public DateTime ExpirationDate
        {
            get { return _expirationDate; }
            set
            {
                Status = LicenseStatus.Unknown;
                _expirationDate = value;
            }
        }

        public string OptionsAsBase2
        {
            get { return _optionsAsBase2; }
            set
            {
                Status = LicenseStatus.Unknown;
                _optionsAsBase2 = value;
            }
        }

        /// <summary>
        /// returns license options as reversed binary string grouped in 6 x 5 bits
        /// </summary>
        public string OptionsAsReadableString
        {
            // Reverses the stored bits and inserts a space after every five, so 31 bits become six
            // groups of five and one last bit; Load undoes this. The insert at index 35 needs
            // OptionsAsBase2 to hold at least 30 characters, otherwise Insert throws.
            get
            {
                // reverse string
                char[] arr = OptionsAsBase2.ToCharArray(); 
                Array.Reverse(arr); 
                var  reversedBinaryString = new string( arr );
                return reversedBinaryString.Insert(5, " ").Insert(11, " ").Insert(17, " ").Insert(23, " ").Insert(29, " ").Insert(35, " ");
            }
        }

        public LicenseOptions OptionsAsEnum
        {
            get
            {
                // Converts the binary options text to decimal text with BaseConverter, parses it
                // as a ulong and casts it to LicenseOptions, so each '1' becomes one set flag bit.
                var value = ulong.Parse( Cylerio.CommonLibrary.BaseConversion.BaseConverter.Base2Base(OptionsAsBase2, 2, 10));
                return (LicenseOptions)value;
            }
        }


        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                // A key must be exactly 41 characters, dashes included; a wrong length throws
                // before Status or the stored key change.
                if (value.Length != 41)
                {
                    throw new ArgumentException("License key has invalid length");
                }
                Status = LicenseStatus.Unknown;
                _licenseKey = value;
            }
        }

        public string LicenseFile
        {
            get
            {
                // With no setter, the path is always license.txt in the executing assembly's
                // directory, built on first access and then kept.
                if (string.IsNullOrWhiteSpace(_licenseFile))
                {
                    _licenseFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    _licenseFile = Path.Combine(_licenseFile, "license.txt" );
                }
                return _licenseFile;
            }
        }

        public LicenseStatus Status { get; set; }

        private string _product;
        private string _licenseFile = "";
        private string _client;
        private DateTime _expirationDate;
        private string _optionsAsBase2;
        private string _licenseKey;

        public License()
        {
            Status = LicenseStatus.Unknown;
        }

        public void Load()
        {
            try 
            { 
                // Reads the five lines Save writes, in the same order; a missing file, a short
                // line, a bad date or a key of the wrong length all end in the catch below.
                using (var reader = new StreamReader(LicenseFile))
                {
                    // Each label Save writes, such as "License key     : ", is 18 characters, so
                    // Substring(18) leaves only the value.
                    LicenseKey = reader.ReadLine().Substring(18);
                    Product = reader.ReadLine().Substring(18);
                    Client = reader.ReadLine().Substring(18);
                    ExpirationDate = DateTime.ParseExact(reader.ReadLine().Substring(18), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                    // Save writes the options reversed and grouped by spaces; removing the spaces
                    // and reversing again restores the original OptionsAsBase2.
                    var arr = reader.ReadLine().Substring(18).Replace(" ", "").ToCharArray();
                    Array.Reverse(arr);
                    OptionsAsBase2 = new string( arr);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("License::Load::Exception: " + ex);
                throw new ApplicationException("This application needs a valid license key.", ex);
            }
        }

        public bool TryLoad()
        {
            try
            {
                Load();
            }
            catch (Exception)
            {
                // Any load failure becomes false; fields set before the failing line keep their
                // new values.
                return false;
            }
            return true;
        }

        public void Save()
        {
            // Writes only when product and client have text and the key has 41 characters;
            // OptionsAsReadableString also needs at least 30 option bits.
            if (string.IsNullOrWhiteSpace(Product) || string.IsNullOrWhiteSpace(Client) || LicenseKey.Length != 41)
            {
                throw new ApplicationException("License info not saved. Invalid license key data");
            }

            // Labels are padded to 18 characters to match Load's Substring(18); the file is
            // overwritten and ends with 81 dashes and a newline.
            var fileContent = "License key     : " + LicenseKey               + Environment.NewLine +
                              "Product name    : " + Product                  + Environment.NewLine +
                              "Client/user     : " + Client                   + Environment.NewLine +
                              "Expiration date : " + ExpirationDate.ToString("yyyyMMdd") + Environment.NewLine +
                              "Options         : " + OptionsAsReadableString  + Environment.NewLine +
                              "\n".PadLeft(82, '-');
            File.WriteAllText(LicenseFile, fileContent);
        }

        public static DateTime GetExpirationDateFromLicenseKey(string licenseKey)
        {
            // licenseKey is formatted as "xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx"
            licenseKey = licenseKey.Replace("-", "");
            // expiration date is retreived from first 4 chars of licensekey
            try
            {
                // The first four dash-free characters are read as base 36; the decimal text must
                // be six yyMMdd digits, which get "20" prepended before an exact yyyyMMdd parse.
                var expirationYearMonthDayBase10 = licenseKey.Substring(0, 4);
                return DateTime.ParseExact("20" + Cylerio.CommonLibrary.BaseConversion.BaseConverter.Base2Base(expirationYearMonthDayBase10, 36, 10), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);

            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid license key", "licenseKey", ex);
            }
        }

        public static string GetOptionsFromLicenseKey(string licenseKey)
        {
            // licenseKey is formatted as "xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx-xxxx"
            licenseKey = licenseKey.Replace("-", "");
            // 31 chars options string max 
            // options are retreived from first 6 chars following first 4 chars in lisensekey
            try
            {
                // Characters 4 to 9 of the dash-free key, read as base 36, give the option bits;
                // shorter results are left-padded with '0' to 31 characters.
                string result = Cylerio.CommonLibrary.BaseConversion.BaseConverter.Base2Base(licenseKey.Substring(4, 6), 36, 2);
                return result.PadLeft(31, '0');
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Invalid license key", "licenseKey", ex);
            }
        }

        /// <summary>
        /// Validates license object state against the calling product
        /// </summary>
        /// <returns>LicenseStatus enum value indicating sucess or failure during validation</returns>
        public LicenseStatus ValidateLicenseKey(string productName)
        {
            // if called without options then no options are required
            return ValidateLicenseKey(productName, "".PadRight(31, '0'));
        }

        /// <summary>
        /// Validates license object state against the calling product and certain license options
        /// </summary>
        /// <param name="optionsAsBase2">provide license options with a required attribut as a binary string of 31 chars</param>
        /// <returns>LicenseStatus enum value indicating sucess or failure during validation</returns>
        public LicenseStatus ValidateLicenseKey(string productName, string optionsAsBase2)
        {
            // Every check runs even if an earlier one fails, so the result shows each passing
            // check; Validated is always added, so callers must test the specific flags they need.
            LicenseStatus status = LicenseStatus.Unknown;
            if (ValidateKey())
            {
                status |= LicenseStatus.HashValid;
            }
            if (ValidateProductName(productName))
            {
                status |= LicenseStatus.ProductValid;
            }
            if (ValidateExpirationDate())
            {
                status |= LicenseStatus.ExpirationValid;
            }
            if (ValidateOptions(optionsAsBase2))
            {
                status |= LicenseStatus.OptionsValid;
            }
            status |= LicenseStatus.Validated;
            this.Status = status;
            return Status;
        }



        private bool ValidateOptions(string requiredOptionsAsBase2)
        {
            // Required options must be exactly 31 characters, or this throws instead of returning
            // false; the one-argument overload passes 31 zeros, requiring nothing.
            if (requiredOptionsAsBase2.Length != 31)
            {
                throw new ArgumentException("invalid argument", "requiredOptionsAsBase2");
            }
            for (int i = 0; i <= 30; i++)
            {
                if (requiredOptionsAsBase2[i] == '1')
                {
                    // A required '1' at position i fails when the licensed string is null, too
                    // short or has '0' there; for example, required "01..." against licensed
                    // "00..." returns false at i = 1.
                    if (OptionsAsBase2 == null || i >= OptionsAsBase2.Length || OptionsAsBase2[i] == '0')
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool ValidateKey()
        {
            // Validate licensekey
            // If this throws an exception we do a false response as validate is not supposed to throw exceptions
            try
            {
                // The key is regenerated from the current fields, so a changed product, client,
                // date or options no longer matches; case is ignored.
                string expectedLicenseKey = Crypto.Crypto.GenerateLicenseKey(Product, Client, ExpirationDate, OptionsAsBase2);
                return this.LicenseKey.Equals(expectedLicenseKey, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("License::ValidateKey::Exception: " + ex);
                return false;
            }
        }

        private bool ValidateExpirationDate()
        {
            // Compared with today's date at midnight, so the license still passes on the
            // expiration day itself.
            return this.ExpirationDate.CompareTo(DateTime.Now.Date) >= 0;
        }

        private bool ValidateProductName(string callerProduct)
        {
            // A licensed product ending in ".*" matches any caller sharing everything up to its
            // last dot, e.g. caller "Tool.3.1" becomes "Tool.3.*"; the comparison is
            // case-sensitive.
            if (Product.EndsWith(".*"))
            {
                callerProduct = IncludeMinors(callerProduct);
            }
            if (!Product.Equals(callerProduct, StringComparison.InvariantCulture))
            {
                return false;
            }
            return true;
        }

        public static string IncludeMinors(string product)
        {
            // Replaces everything after the last dot with "*", or appends ".*" when there is no
            // dot: "Tool.3.1" gives "Tool.3.*", "Tool" gives "Tool.*".
            int lastindex = product.LastIndexOf(".");
            if (lastindex == -1)
            {
                product += ".*";
            }
            else
            {
                product = product.Remove(lastindex + 1) + "*";
            }
            return product;
        }

        public static bool CheckOptions(LicenseOptions licenseOptions)
        {
            License license = new License();
            license.Load();
            string options = License.GetOptionsFromLicenseKey(license.LicenseKey);
            var config = license.OptionsAsEnum;
            // The flags come from the file's Options line through OptionsAsEnum; HasFlag is true
            // only when every bit of licenseOptions is set there.
            return config.HasFlag(licenseOptions);

        }

        // Test for runtime
        static DateTime _staticExpirationDate = DateTime.MinValue;

        public static bool RunTimeCheck()
        {
            // DateTime.MinValue marks the cache as empty, so the file is read and the date taken
            // from the key only on the first call; later calls only compare with today, expiration
            // day included.
            if (_staticExpirationDate.Equals( DateTime.MinValue ))
            {
                var license = new License();
                license.Load();
                _staticExpirationDate = GetExpirationDateFromLicenseKey(license.LicenseKey);
            }
            return (_staticExpirationDate.CompareTo(DateTime.Now.Date) >= 0);
        }
    }
}
