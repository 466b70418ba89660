/*
 * Holds the outcome of an XNS authentication, whether it succeeded and the token returned, read
 * from JSON through the converter named on the class.
 */
using Cybevel.TestPlanAutomation.Converters;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Servers
{
    [JsonConverter(typeof(JSONXNSAuthenticationResponseConverter))]
    public class XNSAuthenticationResponse
    {
        public XNSAuthenticationResponse(bool authenticated, string token)
        {
            this.Authenticated = authenticated;
            this.Token = token;
        }

        public bool Authenticated { get; private set; }

        public string Token { get; private set; }
    }
}
