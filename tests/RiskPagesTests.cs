/*
 * Checks, without logging in, the risk-model pages filled from the seeded data. A factor's details
 * link its target, source and evidence pages. Each list links row 1 to its details and shows types
 * by short name. Details answers 400 with no id and 404 for an unknown one.
 */
using System.Net;
using Xunit;

namespace SOLRELIN.Tests
{
    public class RiskPagesTests
    {
        private readonly Site site = new Site();

        [Fact]
        public void Seed_links_factors_to_their_target_sources_and_evidences()
        {
            string factor = site.Page("RiskFactors/Details/1");
            Assert.Contains("Target: <a href=\"/RiskElements/Details/1\">http://dalmevo.kmi.open.ac.uk/ontology/risk.owl#diabetes</a>", factor);
            Assert.Contains("<a href=\"/RiskElements/Details/3\">http://dalmevo.kmi.open.ac.uk/ontology/risk.owl#old_age</a>", factor);
            Assert.Contains("<a href=\"/RiskEvidences/Details/2\">http://dalmevo.kmi.open.ac.uk/ontology/risk.owl#ev_obesity</a>", factor);
            // Element 1, the diabetes target above, lists glucose among its observables.
            Assert.Contains("risk.owl#glucose", site.Page("RiskElements/Details/1"));
        }

        [Theory]
        [InlineData("RiskElements", "Biomedical", "Genetic", "Demographic", "Behavioural")]
        [InlineData("RiskEvidences", "Relative", "Hazard", "Odds")]
        [InlineData("RiskFactors", "Causes", "Issue in")]
        public void Lists_show_short_types_and_link_to_details(string controller, params string[] types)
        {
            string list = site.Page(controller);
            Assert.Contains("<a href=\"/" + controller + "/Details/1\">1</a>", list);
            foreach (string type in types)
            {
                Assert.Contains("<td>" + type + "</td>", list);
            }
        }

        [Theory]
        [InlineData("RiskElements")]
        [InlineData("RiskEvidences")]
        [InlineData("RiskFactors")]
        public void Details_without_an_id_is_400_and_of_an_unknown_id_404(string controller)
        {
            Assert.Equal(HttpStatusCode.BadRequest, site.Status(controller + "/Details"));
            // Id 99 has to stay beyond the seeded rows for this to be 404.
            Assert.Equal(HttpStatusCode.NotFound, site.Status(controller + "/Details/99"));
        }
    }
}
