/*
 * Serves the site's pages and stores two kinds of visitor submissions. Most actions only render
 * their view. The two POST actions set the shared ConnectionManager's Command, run a parameterized
 * insert, and report the result through ViewBag or an inline script alert. ContactUs sends its
 * email only after the insert succeeds, so a failed insert sends no mail.
 */
using VelneVel.Models;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;

namespace VelneVel.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// One ConnectionManager per controller instance. Command is state on that object, so each
        /// POST must set it before executing.
        /// </summary>
        ConnectionManager cmd = new ConnectionManager();
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult AboutUs()
        {
            return View();
        }
        //contact
        [HttpGet]
        public ActionResult ContactUs()
        {
            return View();
        }
        [HttpPost]
        public ActionResult ContactUs(string name, string email, string mob, string msg)
        {
            EmailSender emailSender = new EmailSender();
            string Subject = "Message From Sample Web Studio";
            string Body = "Hello !  Name is : "+name+", Email : "+email+", Mobile : "+mob+", and Msg : "+msg;
            
            // No column list is given, so the values bind by position to the contact table's
            // columns: name, email, mob, msg, date.
            cmd.Command = "insert into contact values(@name,@email,@mob,@msg,@date)";
            // Null fields become empty strings, since a SqlParameter with a null value is not sent
            // and the command would fail.
            if (cmd.ExecuteInsertUpdateAndDelete(
                new SqlParameter("@name", name ?? ""),
                new SqlParameter("@email", email ?? ""),
                new SqlParameter("@mob", mob ?? ""),
                new SqlParameter("@msg", msg ?? ""),
                new SqlParameter("@date", System.DateTime.Now.ToString())))
            {
                // The mail goes to the address the visitor typed. A send failure returns false,
                // and the stored row stays.
                if (emailSender.SendEmail(email, Body, Subject))
                {
                    ViewBag.res = "Thanks! for contacting.";
                }
                else
                {
                    Response.Write("<script>alert('msg send but mail not send check internet connection')</script>");
                }
            }
            else {
                Response.Write("<script>alert('Contact Failed')</script>"); 
            }
            return View();
        }
        public ActionResult Gallery()
        {
            return View();
        }
        
        [HttpGet]
        public ActionResult Haj()
        {
            return View();
        }
        [HttpPost]
        public ActionResult Haj(string email, string mob)
        {
            
            // Inserts into cto by position (email, mob, date), and reports success through
            // ViewBag.tab rather than res.
            cmd.Command = "insert into cto values(@email,@mob,@date)";
            if (cmd.ExecuteInsertUpdateAndDelete(
                new SqlParameter("@email", email ?? ""),
                new SqlParameter("@mob", mob ?? ""),
                new SqlParameter("@date", System.DateTime.Now.ToString())))
            {
                
                ViewBag.tab = "Thanks! for Contacting";
            }
            else
            {
                Response.Write("<script>alert('Contact Failed')</script>");
            }
            return View();
        }
        public ActionResult Umrah()
        {
            return View();
        }
        public ActionResult Ziyarat()
        {
            return View();
        }
    }
}
