using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VDS.RDF;
using VDS.RDF.Query;

namespace SOLRELIN.Models
{
    // The dated values recorded for one measurement node in a patient's graph in DALMEVO, in date order.
    // A bound left at default(DateTime) does not limit the dates.
    public class Measurement
    {
        public Measurement(Patient patient, string measurementNode, DateTime from, DateTime to)
        {
            Patient = patient;
            MeasurementNode = measurementNode;
            var query = new SparqlParameterizedString("SELECT ?d ?v WHERE { GRAPH @g { ?o @m ?v ; r:date ?d } } ORDER BY ?d");
            query.SetUri("g", new Uri(patient.GraphName));
            query.SetUri("m", new Uri(measurementNode));
            Values = DalmevoRiskRepository.Query(query)
                .Select(r => new KeyValuePair<DateTime, string>(DateTime.Parse(((ILiteralNode)r["d"]).Value, CultureInfo.InvariantCulture), ((ILiteralNode)r["v"]).Value))
                .Where(v => (from == default(DateTime) || v.Key >= from) && (to == default(DateTime) || v.Key <= to))
                .ToList();
        }

        public Patient Patient { get; private set; }
        public string MeasurementNode { get; private set; }
        public List<KeyValuePair<DateTime, string>> Values { get; private set; }
    }
}
