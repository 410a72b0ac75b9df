/*
 * An empty ASP.NET page base class that adds nothing to System.Web.UI.Page.
 */
namespace LORVETRO
{
    public class BasePageUI : System.Web.UI.Page
    {
    }
}
