// Stand-in for the USB dongle library (EnkyDongle.dll), which is outside code and not available.
// It finds no dongle and answers no challenge, so the dongle never grants a licence.
using System;

namespace EnkyDongle
{
    public enum Product
    {
    }

    public class EnkyDongle : IDisposable
    {
        public bool IsDongleFound
        {
            get { return false; }
        }

        public bool CheckProduct(Product product, ref DateTime expiry)
        {
            return false;
        }

        public static string ValidateDLL(string challenge)
        {
            return "";
        }

        public void Dispose()
        {
        }
    }
}
