/*
 * Loads the risk model from DALMEVO's SPARQL endpoint. The four list methods turn typed resources
 * into new, unsaved model objects that hold only their node and type URIs. The relation lookups
 * return the URIs that one node links to through a given property, in sorted order. All of them go
 * through Query, which declares the r: and rdfs: prefixes and sends the rendered text to the
 * sparql address built from the DalmevoUrl setting, so patterns may use those prefixes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using VDS.RDF.Query;

namespace SOLRELIN.Models
{
    // Reads DALMEVO's risk repository through its SPARQL endpoint. Nodes are the resources' URIs,
    // and Type, RatioType and AssociationType the URIs of their types.
    public class DalmevoRiskRepository
    {
        internal static SparqlResultSet Query(SparqlParameterizedString query)
        {
            query.Namespaces.AddNamespace("r", new Uri("http://dalmevo.kmi.open.ac.uk/ontology/risk.owl#"));
            query.Namespaces.AddNamespace("rdfs", new Uri("http://www.w3.org/2000/01/rdf-schema#"));
            var endpoint = new SparqlRemoteEndpoint(new Uri(ConfigurationManager.AppSettings["DalmevoUrl"] + "sparql"));
            return endpoint.QueryWithResultSet(query.ToString());
        }

        private static HashSet<T> Select<T>(string pattern, Func<string, string, T> create)
        {
            // The pattern must bind ?n and ?t, and each result row makes one object; the model
            // classes keep reference equality, so rows that repeat a node are not merged by the
            // set.
            var rows = Query(new SparqlParameterizedString("SELECT ?n ?t WHERE { " + pattern + " } ORDER BY ?n"));
            return new HashSet<T>(rows.Select(r => create(r["n"].ToString(), r["t"].ToString())));
        }

        private static List<string> Objects(string node, string property)
        {
            // The property is pasted into the text, so it must be a prefixed name or a bracketed
            // URI; the node goes in as a bound URI and must be absolute, since new Uri throws on a
            // relative one.
            var query = new SparqlParameterizedString("SELECT ?o WHERE { @n " + property + " ?o } ORDER BY ?o");
            query.SetUri("n", new Uri(node));
            return Query(query).Select(r => r["o"].ToString()).ToList();
        }

        public HashSet<Observable> getObservables()
        {
            return Select("?n a r:observable , ?t", (n, t) => new Observable { Node = n });
        }

        public HashSet<RiskElement> getRiskElements()
        {
            return Select("?n a ?t . ?t rdfs:subClassOf r:risk_element", (n, t) => new RiskElement { Node = n, Type = t });
        }

        public HashSet<RiskEvidence> getRiskEvidences()
        {
            return Select("?n a r:risk_evidence ; r:ratio_type ?t", (n, t) => new RiskEvidence { Node = n, RatioType = t });
        }

        public HashSet<RiskFactor> getRiskFactors()
        {
            return Select("?n a r:risk_factor ; r:association_type ?t", (n, t) => new RiskFactor { Node = n, AssociationType = t });
        }

        public List<string> getObservablesOfRiskElement(string node)
        {
            return Objects(node, "r:has_observable");
        }

        public List<string> getObservablesOfRiskEvidence(string node)
        {
            return Objects(node, "r:has_observable");
        }

        public List<string> getRiskEvidencesOfRiskFactor(string node)
        {
            return Objects(node, "r:has_evidence");
        }

        public string getTargetRiskElementOfRiskFactor(string node)
        {
            // Single throws unless the factor has exactly one target.
            return Objects(node, "r:target").Single();
        }

        public List<string> getSourceRiskElementsOfRiskFactor(string node)
        {
            return Objects(node, "r:source");
        }
    }
}
