/*
 * A document contract: a base document with a read-only link.
 */
namespace VALSANO.Web.SmartBudget.Interfaces
{
    /// <summary>
    /// Документ
    /// </summary>
    public interface IDocument : IDocBase
    {
        string Link { get; }
    }
}
