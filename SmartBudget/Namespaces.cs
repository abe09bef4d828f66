// Namespaces that the program's files only import (using) and that hold no type of their own.
namespace VALSANO.Web.SmartBudget.Service { }
namespace VALSANO.Web.SmartBudget.Plans { }
namespace VALSANO.Web.SmartBudget.Documents.KSCore.Plugins.ExcelPrinting { }
namespace VALSANO.Web.SmartBudget.KSBase.ExcelPrint { }
namespace KSCommon.Interaction { }
namespace VALSANO.Web.SmartBudget.Conf { }
namespace VALSANO.Web.SmartBudget.SQLClasses { }
namespace VALSANO.Web.SmartBudget.Changers { }
namespace VALSANO.Web.SmartBudget.KSDial.QueryObjects { }
namespace VALSANO.Web.SmartBudget.ExcelUtils { }
namespace VALSANO.Web.SmartBudget.Structure { }
namespace VALSANO.Web.SmartBudget.Scripts { }
namespace VALSANO.Web.SmartBudget.KSCommon.Properties { }
namespace VALSANO.Web.SmartBudget.KSCommon.ExcelPrint { }
// электронный обмен (FormEDE)
namespace VALSANO.Web.SmartBudget.Settings { }
namespace Allabex.CellConvert { }
