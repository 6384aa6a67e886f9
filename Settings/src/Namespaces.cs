// Namespaces that 014's files import and use nothing from.
namespace Utilities.ExitCodes { }
namespace Utilities.Conversion.Extensions { }
namespace FenleNex.Utilities.Misc { }
