// Namespaces that the program's files only import (using) and that hold no type of their own.
namespace VALSANO.Web.SmartBudget.Service { }
namespace VALSANO.Web.SmartBudget.Plans { }
namespace VALSANO.Web.SmartBudget.Documents.KSCore.Plugins.ExcelPrinting { }
namespace VALSANO.Web.SmartBudget.KSBase.ExcelPrint { }
namespace KSCommon.Interaction { }
