/*
 * Registers the single MVC route when the application starts, mapping controller/action/id URLs
 * and defaulting to the Report controller's Index action.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace WebBraranexPacking
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Report", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
