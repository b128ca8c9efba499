/*
 * Drives the patient pages end to end over HTTP as the seeded MedExp and Admin users. It covers
 * linking by DALMEVO token, listing, details, re-linking and unknown tokens, unlinking across two
 * experts, and measurements, along with the 400 and 404 answers. The tests share the running
 * site's database. A first Link whose answer is not checked passes whether the token was new or
 * already linked by another test.
 */
using System.Net;
using Xunit;

namespace SOLRELIN.Tests
{
    public class PatientsTests
    {
        /// <summary>
        /// DALMEVO tokens of the patients listed as jsmith and mlopez.
        /// </summary>
        private const string Jsmith = "T-JSMITH-7F3A", Mlopez = "T-MLOPEZ-2C9B";

        [Fact]
        public void A_wrong_password_is_refused()
        {
            var site = new Site();
            // A failed login renders the form again, so the session stays anonymous and the
            // patient list shows the login page.
            Assert.Contains("Wrong user name or password.", site.Post("Account/Login", "userName", "MedExp", "password", "654321"));
            Assert.Contains("<h1>Log in</h1>", site.Page("Patients"));
        }

        [Fact]
        public void Linking_a_token_lists_the_patient()
        {
            Site medExp = Site.LogIn("MedExp");
            medExp.Link(Jsmith);
            Assert.Contains("<td>jsmith</td><td>jsmith@example.org</td>", medExp.Page("Patients"));
        }

        [Fact]
        public void Linking_again_shows_EXIST_and_an_unknown_token_ERROR()
        {
            Site medExp = Site.LogIn("MedExp");
            medExp.Link(Jsmith);
            Assert.Contains("<p>EXIST</p>", medExp.Link(Jsmith));
            Assert.Contains("<p>ERROR</p>", medExp.Link("T-UNKNOWN"));
        }

        [Fact]
        public void Unlinking_leaves_the_patient_to_its_other_expert_and_the_last_unlink_removes_it()
        {
            Site medExp = Site.LogIn("MedExp"), admin = Site.LogIn("Admin");
            medExp.Link(Jsmith);
            admin.Link(Jsmith);
            // Unlinking takes the patient off only this expert's list while Admin still holds it;
            // unlinking it again is 400, and once the last expert unlinks, the patient is gone and
            // the request is 404.
            Assert.DoesNotContain("<td>jsmith</td>", medExp.Post("Patients/Delete?username=jsmith"));
            Assert.Contains("<td>jsmith</td>", admin.Page("Patients"));
            Assert.Equal(HttpStatusCode.BadRequest, medExp.Status("Patients/Delete?username=jsmith"));
            admin.Post("Patients/Delete?username=jsmith");
            Assert.Equal(HttpStatusCode.NotFound, medExp.Status("Patients/Delete?username=jsmith"));
        }

        [Fact]
        public void Details_shows_a_linked_patient_and_answers_400_without_a_name_and_404_to_others()
        {
            Site medExp = Site.LogIn("MedExp");
            medExp.Link(Mlopez);
            Assert.Contains("Graph: http://dalmevo.kmi.open.ac.uk/patients/mlopez", medExp.Page("Patients/Details?username=mlopez"));
            Assert.Equal(HttpStatusCode.BadRequest, medExp.Status("Patients/Details"));
            Assert.Equal(HttpStatusCode.NotFound, Site.LogIn("Admin").Status("Patients/Details?username=mlopez"));
        }

        [Fact]
        public void Measurement_lists_the_patients_own_values_in_date_order()
        {
            Site medExp = Site.LogIn("MedExp");
            medExp.Link(Jsmith);
            medExp.Link(Mlopez);
            string jsmith = medExp.Page("Patients/Measurement?username=jsmith&measurementName=Weight");
            string mlopez = medExp.Page("Patients/Measurement?username=mlopez&measurementName=Weight");
            // [\s\S]* spans line breaks, so each pattern requires the earlier date's row to come
            // before the later one.
            Assert.Matches("2023-11-20</td><td>101.2[\\s\\S]*2024-03-02</td><td>97.5", jsmith);
            Assert.Matches("2024-01-10</td><td>64.0[\\s\\S]*2024-05-28</td><td>66.3", mlopez);
            // jsmith's value being absent from mlopez's page shows that the query keeps to that
            // patient's own graph.
            Assert.DoesNotContain("101.2", mlopez);
        }

        [Fact]
        public void Measurement_of_a_patient_not_linked_is_404()
        {
            Site.LogIn("MedExp").Link(Mlopez);
            Assert.Equal(HttpStatusCode.NotFound, Site.LogIn("Admin").Status("Patients/Measurement?username=mlopez&measurementName=Weight"));
        }
    }
}
