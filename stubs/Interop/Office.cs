// Stand-in for the office interop assembly (Microsoft.Office.Core): the ribbon interfaces.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
    }

    public interface IRibbonControl
    {
    }
}
