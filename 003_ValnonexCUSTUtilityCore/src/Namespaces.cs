// Sub-namespaces the toolkit's files import; the types they held are not part of this library.
namespace Valnonex.CUSTUtility.Core.Import { }
namespace Valnonex.CUSTUtility.Core.Linking.Netwalk { }
namespace Valnonex.CUSTUtility.Core.PreService { }
namespace Valnonex.CUSTUtility.Core.Reflection { }
namespace Valnonex.CUSTUtility.Core.Services { }
namespace Valnonex.CUSTUtility.Core.ServiceTypes { }
namespace Valnonex.CUSTUtility.Core.Native { }
namespace Valnonex.CUSTUtility.Core.MDMaker { }
namespace Valnonex.CUSTUtility.Extensions { }
namespace Valnonex.CUSTUtility.Properties { }
namespace Valnonex.CUSTUtility.Core.Data { }
namespace CUST.CommonFunctions { }
