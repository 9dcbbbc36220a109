using System;
using System.Web;
using System.Web.Mvc;

namespace WebBraranexPacking.Controllers
{
    /// <summary>
    /// Serves only the report page view; no data is passed to it.
    /// </summary>
    public class ReportController : Controller
    {
        // GET: Report
        public ActionResult Index() //main action method, loads Razor view
        {
            return View();
        }
    }
}
