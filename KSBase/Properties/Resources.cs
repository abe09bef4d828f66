namespace VALSANO.Web.SmartBudget.KSBase.Properties
{
    /// <summary>
    /// Ресурсы сборки KSBase: картинки встроены в сборку (images), см. AssemblyHandler
    /// </summary>
    public static class Resources
    {
    }
}
