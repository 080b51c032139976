/*
 * Pushes each exported work item as one row into a Power BI push dataset that has the widget's
 * name, inside one workspace. The constructor signs in once with the client-credentials flow and
 * keeps a PowerBIClient built from that token. Each Export call looks up the dataset by name,
 * creates it if it is missing, and then posts the row. The widget-name to dataset-id map
 * `_createdDataSets` is shared state between these steps. All service calls are synchronous, so
 * Export blocks until the row is posted.
 */
using Aldator.Client;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Identity.Client;
using Microsoft.PowerBI;
using System;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;
using Microsoft.Extensions.Logging;
using Aldator.Modules.PowerBIExporter.IgHost;
using Aldator.Connectors.Common.Exporters;

namespace Aldator.Modules.PowerBIExporter.IgHost
{
    /// <summary>
    /// Holds one authenticated client and one workspace, so every dataset this exporter touches
    /// lives in that workspace.
    /// </summary>
    internal class PowerBiExporter : Exporter
    {
        /// <summary>
        /// Built once in the constructor from the token acquired there, and reused for every call.
        /// </summary>
        PowerBIClient _client;
        /// <summary>
        /// Kept as text and parsed with Guid.Parse on each call, so a value that is not a GUID
        /// throws a FormatException on the first Export.
        /// </summary>
        string _workspaceId;
        ILogger _logger;

        // List of datasets created by this object
        Dictionary<string, string> _createdDataSets;

        /// <summary>
        /// Gets or sets the widget name (as used by Firestation).
        /// </summary>
        public override string Name { get; set; }

        /// <summary>
        /// Blocks on a network sign-in through init, so constructing an exporter can throw an
        /// authentication failure.
        /// </summary>
        public PowerBiExporter(string name, string workspaceId, string clientId, string tenantId, string clientSecret, ILogger logger)
        {
            init(name, workspaceId, clientId, tenantId, clientSecret, logger);
        }

        /// <summary>
        /// Export the firestation widget output.
        /// </summary>
        /// <param name="widgetName"></param>
        /// <param name="workItem"></param>
        public override void Export(string widgetName, ExporterWorkItem workItem)
        {
            // Queried on every export, so a dataset removed from the service is found missing and
            // created again, and the map always gets the service's current id.
            if (!GetDatasetByName(widgetName))
            {
                CreateDatasetFromWidget(widgetName, workItem);
            }

            // Either branch above leaves an entry for widgetName, so this indexer finds one.
            PushWidgetDataToPowerBi(widgetName, _createdDataSets[widgetName], workItem);
        }

        private void init(string name, string workspaceId, string clientId, string tenantId, string clientSecret, ILogger logger)
        {
            Name = name;
            _workspaceId = workspaceId;
            _createdDataSets = new Dictionary<string, string>();
            initAldatorConnection();
            _client = GetClient(clientId, tenantId, clientSecret);
            _logger = logger;
        }

        void initAldatorConnection()
        {
        }

        private PowerBIClient GetClient(string clientId, string tenantId, string clientSecret, Guid? servicePrincipalProfile = null)
        {
            // The authority is the configured base address with the tenant id appended, so the
            // base must end with a slash.
            var _authorityUri = Constants.AuthorityCommonUri + tenantId;
            IConfidentialClientApplication app;
            {
                app = ConfidentialClientApplicationBuilder.Create(clientId)
                      .WithClientSecret(clientSecret)
                      .WithAuthority(_authorityUri)
                      .Build();
            }

            string resource = Constants.ResourceUri.TrimEnd('/');
            // With a resource of "X", the single scope is "X/.default", which asks for the
            // permissions already granted to the application. TrimEnd keeps a trailing slash on
            // the resource from producing "X//.default".
            var scopes = new string[] { $"{resource}/.default" };

            AuthenticationResult authenticationResult;
            {
                // Blocks the calling thread on the asynchronous token request.
                authenticationResult = app.AcquireTokenForClient(scopes).ExecuteAsync().GetAwaiter().GetResult();
            }

            var apiUrl = Constants.PowerBIApiUri;
            // A blank API address is passed on as null rather than as an empty Uri.
            var apiUri = string.IsNullOrWhiteSpace(apiUrl) ? null : new Uri(apiUrl);

            // Create a Power BI Client object. It will be used to call Power BI APIs.
            var pbiClient = new PowerBIClient(authenticationResult.AccessToken, apiUri, servicePrincipalProfile, null);

            return pbiClient;
        }

        private bool GetDatasetByName(string widgetName)
        {
            Datasets datasets = _client.Datasets.GetDatasetsInGroup(Guid.Parse(_workspaceId));
            if(datasets.Value != null)
            {
                foreach(var ds in datasets.Value)
                {
                    // String == is an exact, case-sensitive match, and the first dataset with that
                    // name is used.
                    if(ds.Name == widgetName)
                    {
                        if (!_createdDataSets.ContainsKey(ds.Name))
                        {
                            _createdDataSets.Add(widgetName, ds.Id);
                        } else
                        {
                            _createdDataSets[widgetName] = ds.Id;
                        }
                        return true;
                    }
                }
            }

            // Dropping any old entry lets the ContainsKey guard in CreateDatasetFromWidget go
            // ahead and create the dataset.
            _createdDataSets.Remove(widgetName);
            return false;
        }

        private void CreateDatasetFromWidget(string widgetName, ExporterWorkItem item)
        {
            if (!_createdDataSets.ContainsKey(widgetName))
            {
                _logger.LogInformation("Creating data set from widget data (for widget {WidgetName}).", widgetName);

                IList<Table> tables = new List<Table>();

                IList < Column > columns = new List<Column>();
                // The columns come from the first work item seen for this widget. For example,
                // values ("Temp", 5) and ("Speed", 9) give the columns Timestamp, Temp and Speed,
                // all in one table named after the widget.
                columns.Add(new Column("Timestamp", "DateTime"));
                for (int i = 0; i < item.Values.Count; i++)
                    columns.Add(new Column(item.Values[i].Item1, "Int64"));

                var table = new Table(widgetName, columns);
                tables.Add(table);

                // Push mode is what lets rows be added later through PostRowsInGroup.
                var datasetRequest = new CreateDatasetRequest(widgetName, tables)
                {
                    DefaultMode = DatasetMode.Push
                };

                var dsRes = _client.Datasets.PostDatasetInGroup(Guid.Parse(_workspaceId), datasetRequest);
                var ds = dsRes.Value;
                // Add cannot collide here because the guard above checked for the key.
                _createdDataSets.Add(widgetName, ds.Id);
            }
        }

        // Given a widget, create a row of data and push it into the Power BI dataset
        public void PushWidgetDataToPowerBi(string widgetName, string datasetId, ExporterWorkItem workItem)
        {
            // Builds one JSON object per work item. Timestamp is the Unix-seconds value converted
            // with DateTimeOffset.ToString(), so its text follows the current culture and carries
            // a +00:00 offset.
            System.Text.StringBuilder jsonString = new System.Text.StringBuilder("{" +
                    "\"Timestamp\":\"" + System.DateTimeOffset.FromUnixTimeSeconds((long)workItem.Timestamp).ToString() + "\""
                );

            foreach (var v in workItem.Values)
            {
                // Every value is written as a quoted JSON string keyed by its name, so ("Temp", 5)
                // adds ,"Temp":"5". The names must match the columns created for the dataset.
                jsonString.Append(string.Format(",\"{0}\":\"{1}\"", v.Item1, v.Item2));
            }

            jsonString.Append("}");
            
            // Create a row object to be uploaded into Power BI
            // Converting string to Object
            var row = Newtonsoft.Json.JsonConvert.DeserializeObject<object>(jsonString.ToString());

            var rows = new List<object>
            {
                row
            };

            var reqRows = new PostRowsRequest();
            foreach (var r in rows)
            {
                reqRows.Rows.Add(r);
            }
          
            // Add rows, using Power BI API
            _client.Datasets.PostRowsInGroup(Guid.Parse(_workspaceId), datasetId, widgetName, reqRows);
        }
    }
}
