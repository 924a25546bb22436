// Stand-in for the online activation service, which can't be had here: it implements the
// service's contract and answers every request Invalid. Host() serves it over plain HTTP on the
// address given (127.0.0.1). The activation form's binding asks for transport security (HTTPS),
// and Mono can't host an HTTPS endpoint without a certificate bound to the port, so the form's
// call to this stand-in fails in its client with the scheme error that the form then shows (README).
using System;
using System.ServiceModel;
using quaterex;

namespace Stubs
{
    public class ActivationService : IActivationService
    {
        public ActivateResponse Activate(ActivateData register)
        {
            return new ActivateResponse { Code = ActivateCodeEnum.Invalid, ErrorMessage = "The activation code is not valid." };
        }

        public static ServiceHost Host(string address)
        {
            ServiceHost host = new ServiceHost(typeof(ActivationService));
            host.AddServiceEndpoint(typeof(IActivationService), new BasicHttpBinding(), new Uri(address));
            host.Open();
            return host;
        }
    }
}
