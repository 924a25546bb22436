/*
 * Declares a WCF activation operation plus response codes serialized under the contract name
 * ResponseCode.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace quaterex
{
    [DataContract(
        Name = "ResponseCode"
    )]
    [Obfuscation(
        Exclude = true,
        Feature = "renaming"
    )]
    public enum ActivateCodeEnum
    {
        /// <summary>
        /// Only members marked EnumMember belong to the data contract, so a new code needs this
        /// attribute too.
        /// </summary>
        [EnumMember]
        OK = 200,
        [EnumMember]
        AlreadyInUse = 300,
        [EnumMember]
        Invalid = 400,
        [EnumMember]
        Error = 500
    };

    [Obfuscation(
        Exclude = true,
        Feature = "renaming"
    )]
    [ServiceContract]
    public interface IActivationService
    {
        /// <summary>
        /// Without OperationContract, Activate would not be exposed by the service.
        /// </summary>
        [OperationContract]
        ActivateResponse Activate(ActivateData register);
    }
}
