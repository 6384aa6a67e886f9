// Namespaces that this part's files import and use nothing from.
namespace Utilities.ExitCodes { }
namespace Utilities.Conversion.Extensions { }
namespace FenleNex.Utilities.Misc { }
