namespace AirWatchClient.Valnonex.MobileManagement.BizLogic.Api.EnrollmentDataService.V_6_1
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
[System.Runtime.Serialization.DataContractAttribute(Name="EnrollmentUserAuthenticationType", Namespace="www.air-watch.com/services/entitytransport")]
public enum EnrollmentUserAuthenticationType : int
{
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Uninitialized = 0,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Directory = 1,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Basic = 2,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    AuthenticationProxy = 3,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    TokenOnly = 4,
    
    [System.Runtime.Serialization.EnumMemberAttribute()]
    Saml = 5,
}
}
