// Stand-in for the floating-licence client library, which is outside code and not available.
// It answers no challenge and refuses every check-out.
using System;

namespace FloatingLib
{
    public class FloatingClient : IDisposable
    {
        public static string Validate(string challenge)
        {
            return "";
        }

        public bool CheckOutLicence(string hardwareId, string serverAddress, ref string message)
        {
            message = "No floating licence server is available\n";
            return false;
        }

        public void Dispose()
        {
        }
    }
}
