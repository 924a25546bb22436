/*
 * Declares two data contracts for a data contract serializer. ActivateData carries contact
 * details, an activation code and a PC identifier, and ActivateResponse carries a result code and
 * an error message. Each is made of private fields behind plain get and set properties with no
 * checks, so any value, null included, is stored as given. The DataMember attributes fix the
 * serialized element names and their order, and they mark every member as required.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;using System.Collections;
using System.ComponentModel;using System.Diagnostics;
using System.Drawing;using System.Data;using System.IO;
using System.Text;using System.Windows.Forms;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace quaterex
{
  /// <summary>
  /// Serialized element names come from the DataMember Name values. Renaming a property therefore
  /// leaves the serialized form unchanged, while editing a Name changes it.
  /// </summary>
  [DataContractAttribute]
  [Obfuscation(Exclude = true, Feature = "renaming")]
    public class ActivateData
    {
      private string _emailAddress;

      /// <summary>
      /// IsRequired makes deserialization fail when the element is absent. Order places
      /// EmailAddress first, with each later member following in Order sequence up to PCID at 6.
      /// </summary>
      [DataMember(Name = "EmailAddress", IsRequired = true, Order = 0)]
        public string EmailAddress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _emailAddress;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _emailAddress = value;
            }
        }
      private string _firstName;

      [DataMember(Name = "FirstName", IsRequired = true, Order = 1)]
        public string FirstName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _firstName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _firstName = value;
            }
        }
      private string _lastName;

      [DataMember(Name = "LastName", IsRequired = true, Order = 2)]
        public string LastName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _lastName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _lastName = value;
            }
        }
      private string _phone;

      [DataMember(Name = "Phone", IsRequired = true, Order = 3)]
        public string Phone
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _phone;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _phone = value;
            }
        }
      private string _company;

      [DataMember(Name = "Company", IsRequired = true, Order = 4)]
        public string Company
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _company;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _company = value;
            }
        }
      private string _activationCode;

      [DataMember(Name = "ActivationCode", IsRequired = true, Order = 5)]
        public string ActivationCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _activationCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _activationCode = value;
            }
        }
      private string _pcId;

      /// <summary>
      /// Order 6 makes this the last element of the request, so a new member needs an Order above 6
      /// to follow it.
      /// </summary>
      [DataMember(Name = "PCID", IsRequired = true, Order = 6)]
        public string PCID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _pcId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _pcId = value;
            }
        }
    }

    /// <summary>
    /// Both members are required when deserializing, so a payload lacking an ErrorMessage element
    /// is rejected whatever its Code.
    /// </summary>
    [DataContractAttribute]
    [Obfuscation(Exclude = true, Feature = "renaming")]
    public class ActivateResponse
    {
      private ActivateCodeEnum _code;

      /// <summary>
      /// Code is a value type, so a new response holds the enum's default value until it is set.
      /// </summary>
      [DataMember(Name = "Code", IsRequired = true, Order = 0)]
        public ActivateCodeEnum Code
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _code;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _code = value;
            }
        }
      /// <summary>
      /// The string stays null until assigned. With default DataMember settings a null is still
      /// written as a nil element, which satisfies IsRequired.
      /// </summary>
      private string _errorMessage;

      [DataMember(Name = "ErrorMessage", IsRequired = true, Order = 1)]
        public string ErrorMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _errorMessage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _errorMessage = value;
            }
        }
    }
}
