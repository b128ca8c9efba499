/*
 * Signs a user in: the POST looks up the name and password among the Identity users in the
 * application's database. On a match it sets a session-only Forms authentication cookie and sends
 * the browser back to returnUrl when that URL is local, or else to the patient list.
 */
using System.Web.Mvc;
using System.Web.Security;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using SOLRELIN.Models;

namespace SOLRELIN.Controllers
{
    public class AccountController : Controller
    {
        // GET: /Account/Login
        public ActionResult Login(string returnUrl)
        {
            return View();
        }

        // POST: /Account/Login
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Login(string userName, string password, string returnUrl)
        {
            using (var db = new ApplicationDbContext())
            {
                ApplicationUser user = new UserManager<ApplicationUser>(new UserStore<ApplicationUser>(db)).Find(userName, password);
                if (user == null)
                {
                    ViewBag.Message = "Wrong user name or password.";
                    return View();
                }
                // The ticket's name is the user's Id, which GetUserId reads back.
                FormsAuthentication.SetAuthCookie(user.Id, false);
            }
            // A missing, empty or off-site returnUrl falls through to the patient list.
            if (Url.IsLocalUrl(returnUrl))
            {
                return Redirect(returnUrl);
            }
            return RedirectToAction("Index", "Patients");
        }
    }
}
