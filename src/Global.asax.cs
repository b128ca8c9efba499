using System.Data.Entity;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using SOLRELIN.Models;

namespace SOLRELIN
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                new { controller = "Patients", action = "Index", id = UrlParameter.Optional });
            // The first use of the context migrates the database and runs Configuration.Seed.
            Database.SetInitializer(new MigrateDatabaseToLatestVersion<ApplicationDbContext, Migrations.Configuration>());
        }
    }
}
