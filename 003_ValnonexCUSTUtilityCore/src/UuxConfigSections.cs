/*
 * Empty data-contract types, each naming one section of UuxConfiguration. None declares a data
 * member, so an instance holds no values, and serializing one writes only its own element. They
 * share no state and depend on no other type here.
 */
using System.Runtime.Serialization;

namespace Valnonex.CUSTUtility.Core
{
    // Sections of UuxConfiguration; nothing in the toolkit reads their members, so they carry none.
    [DataContract] public class UuxConfigRestHost { }
    [DataContract] public class UuxConfigSearch { }
    [DataContract] public class UuxConfigToolbar { }
    [DataContract] public class UuxConfigNavigation { }
    [DataContract] public class UuxConfigAuthentication { }
    [DataContract] public class UuxConfigFavicon { }
    [DataContract] public class UuxConfigImgHosts { }
    [DataContract] public class UuxConfigCurrency { }
    [DataContract] public class UuxConfigDataSource { }
    [DataContract] public class UuxConfigExportSource { }
    [DataContract] public class UuxConfigReportingHosts { }
    [DataContract] public class UuxConfigProfile { }
    [DataContract] public class UuxConfigIntegration { }
}
