/*
 * Checks text entered for an IPv4 address in a WPF binding. It fails unless the text has exactly
 * four dot-separated parts and also parses as an IPAddress.
 */
using System.Globalization;
using System.Net;
using System.Windows.Controls;

namespace CableAssembly.Validation
{
    class IPValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strValue = value as string;
            // The part count is checked first because IPAddress.TryParse also accepts shortened
            // forms such as "10.1" and IPv6 text.
            if (strValue.Split('.').Length != 4)
            {
                return new ValidationResult(false, "Invalid IP address format.");
            }

            if (!IPAddress.TryParse(strValue, out IPAddress iPAddress))
            {
                return new ValidationResult(false, "Invalid IP address format.");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
