// Stand-in for the DALMEVO server on 127.0.0.1:8097, over the TriG file given as its argument:
// GET /sparql?query= answers SPARQL results, GET /patient?token= the patient (UserName, Email, GraphName) or 404.
using System.Net;
using System.Text.Json;
using VDS.RDF;
using VDS.RDF.Parsing;
using VDS.RDF.Query;
using VDS.RDF.Query.Datasets;
using VDS.RDF.Writing;

var store = new TripleStore();
store.LoadFromFile(args[0]);
var processor = new LeviathanQueryProcessor(new InMemoryDataset(store, true));
SparqlResultSet Select(SparqlParameterizedString query) => (SparqlResultSet)processor.ProcessQuery(new SparqlQueryParser().ParseFromString(query));

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:8097/");
listener.Start();
while (true)
{
    var context = listener.GetContext();
    var response = context.Response;
    try
    {
        var parameters = context.Request.QueryString;
        if (context.Request.Url!.AbsolutePath == "/sparql")
        {
            response.ContentType = "application/sparql-results+xml";
            new SparqlXmlWriter().Save(Select(new SparqlParameterizedString(parameters["query"])), new StreamWriter(response.OutputStream));
        }
        else
        {
            // A patient's own graph is named by the patient's URI.
            var query = new SparqlParameterizedString(
                "PREFIX r: <http://dalmevo.kmi.open.ac.uk/ontology/risk.owl#> SELECT ?p ?u ?e WHERE { ?p r:token @t ; r:username ?u ; r:email ?e }");
            query.SetLiteral("t", parameters["token"] ?? "", false);
            var patient = Select(query).FirstOrDefault();
            if (patient == null)
            {
                response.StatusCode = 404;
                continue;
            }
            response.ContentType = "application/json";
            JsonSerializer.Serialize(response.OutputStream,
                new { UserName = ((ILiteralNode)patient["u"]).Value, Email = ((ILiteralNode)patient["e"]).Value, GraphName = patient["p"].ToString() });
        }
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e.Message);
        response.StatusCode = 400;
    }
    finally
    {
        response.Close();
    }
}
