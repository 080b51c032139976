/*
 * Turns chart data events into rows in streaming datasets of one reporting workspace. The
 * constructor signs in with the app's client secret and keeps the resulting client, which is
 * rebuilt when the token is renewed. Each
 * Export call asks the workspace for a dataset named after the widget, creates one with a schema
 * taken from the current work item when none exists, and posts that item as a single row. The map
 * of widget names to dataset ids is shared by the lookup, creation and push steps. Sign-in,
 * creation and push failures are caught and logged.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using Microsoft.Extensions.Logging;
using Aldator.Connectors.Common.Exporters;
using Aldator.Modules.Common;

using Microsoft.Identity.Client;
using Microsoft.PowerBI.Api;
using Microsoft.PowerBI.Api.Models;

namespace Aldator.Modules.PowerBIExporter.IgHost;

internal class PowerBiExporter : Exporter
{
    private PowerBIClient? _client;
    private string? _workspaceId;
    private ILogger? _logger;
    private IConfidentialClientApplication? _confidentialApp;
    private string[]? _scopes;
    private string? _accessToken;
    private Guid? _servicePrincipalProfile;
    /// <summary>
    /// Maps a widget name to the id of its dataset in the workspace; both the lookup and the
    /// creation path fill it, and Export reads it.
    /// </summary>
    private Dictionary<string, string>? _createdDataSets;
    public override string Name { get; set; }

    public PowerBiExporter(string name, string workspaceId, string clientId, string tenantId, string clientSecret, ILogger logger)
    {
        Init(name, workspaceId, clientId, tenantId, clientSecret, logger);
    }

    /// <summary>
    /// The lookup runs first on every call, so a dataset already in the workspace is reused, for
    /// example after a restart when this map starts empty; creation only runs when no name matches.
    /// </summary>
    public override void Export(string widgetName, ExporterWorkItem workItem)
    {
        RefreshClient();
        if (_client == null)
        {
            return;
        }

        if (!GetDatasetByName(widgetName))
        {
            CreateDatasetFromWidget(widgetName, workItem);
        }

        // The id comes from the map that one of the two calls above filled; the widget name is
        // also the table name, because creation names the table after the widget.
        if (_createdDataSets!.TryGetValue(widgetName, out var datasetId))
        {
            PushWidgetDataToPowerBi(widgetName, datasetId, workItem);
        }
    }

    private void RefreshClient()
    {
        if (_confidentialApp == null || _scopes == null)
        {
            return;
        }

        try
        {
            var tokenResult = _confidentialApp.AcquireTokenForClient(_scopes)
                .ExecuteAsync().GetAwaiter().GetResult();
            if (_client == null || tokenResult.AccessToken != _accessToken)
            {
                var uri = string.IsNullOrWhiteSpace(Constants.PowerBIApiUri) ? null : new Uri(Constants.PowerBIApiUri);
                _client?.Dispose();
                _client = new PowerBIClient(tokenResult.AccessToken, uri, _servicePrincipalProfile);
                _accessToken = tokenResult.AccessToken;
            }
        }
        catch (Exception e)
        {
            var sb = new StringBuilder();
            e.WriteTo(sb);
            _logger!.LogError("Exception occurred while renewing the PowerBI access token: " + sb.ToString());
        }
    }

    /// <summary>
    /// Create the backing store build on the Power BI Exporter class.
    /// </summary>
    /// <param name="name">The name of the Power BI Backing Store, we will fetch/create new streaming dataset(s) for each export widget.</param>
    /// <param name="workspaceId">Power BI workspace where the report is located and where the streaming dataset(s) will be created/uploaded to.</param>
    /// <param name="clientId">The client id (also known as 'application id') of the application created.</param>
    /// <param name="tenantId">The tenant id (also known as Azure Active Directory id) where the application is created.</param>
    /// <param name="clientSecret">The client (also known as 'application') secret associated to the application created. Provides a secret string that the application uses to prove its identity when requesting a token.</param>
    /// <param name="logger"></param>
    private void Init(string name, string workspaceId, string clientId, string tenantId, string clientSecret, ILogger logger)
    {
        Name = name;
        _workspaceId = workspaceId;
        _logger = logger;

        // A failure here is logged and not rethrown, so the exporter is still constructed and
        // _client stays null.
        try
        {
            _createdDataSets = new Dictionary<string, string>(); //dictionary containing key-value pairs of what widgetName was used to create each streaming dataset.

            // Authenticate and create a PowerBIClient to use the REST API
            _client = GetClient(clientId, tenantId, clientSecret);
        }
        catch (Exception e)
        {
            var sb = new StringBuilder();
            e.WriteTo(sb);
            var errMsg = "Exception occurred while initializing the PowerBI Exporter: " + sb.ToString();
            _logger.LogError(errMsg);
        }
    }

    /// <summary>
    /// Generates the PowerBIClient based on clientId, tenantId, clientSecret provided.
    /// </summary>
    /// <param name="clientId">The client id (also known as 'application id') of the application created.</param>
    /// <param name="tenantId">The tenant id (also known as Azure Active Directory id) where the application is created</param>
    /// <param name="clientSecret">The client (also known as 'application') secret associated to the application created. Provides a secret string that the application uses to prove its identity when requesting a token.</param>
    /// <param name="servicePrincipalProfile">The service principal profile id, if the application is to be used as a multi-tenant application.</param>
    /// <returns>An PowerBIClient object, used to access powerbi.</returns>
    private PowerBIClient GetClient(string clientId, string tenantId, string clientSecret, Guid? servicePrincipalProfile = null)
    {
        // Appending the tenant id to the sign-in base makes the token come from that tenant's
        // directory.
        var authorityUrl = Constants.AuthorityCommonUri + tenantId;
        var confidentialApp = ConfidentialClientApplicationBuilder.Create(clientId)
            .WithClientSecret(clientSecret)
            .WithAuthority(authorityUrl, true)
            .Build();
        // The scope is the resource address with any trailing slash removed, followed by
        // "/.default", the client credentials form that requests all application permissions
        // granted to the app.
        var baseScope = Constants.ResourceUri.TrimEnd('/');
        var scopes = new[] { $"{baseScope}/.default" };
        _confidentialApp = confidentialApp;
        _scopes = scopes;
        _servicePrincipalProfile = servicePrincipalProfile;
        // The async token request is blocked on, so construction waits for sign-in; the token
        // is renewed by RefreshClient before each export.
        var tokenResult = confidentialApp.AcquireTokenForClient(scopes)
            .ExecuteAsync().GetAwaiter().GetResult();
        _accessToken = tokenResult.AccessToken;
        var uri = string.IsNullOrWhiteSpace(Constants.PowerBIApiUri) ? null : new Uri(Constants.PowerBIApiUri);
        return new PowerBIClient(tokenResult.AccessToken, uri, servicePrincipalProfile);
    }

    /// <summary>
    /// Checks if a dataset created with this type of widgetName already exists in the power BI Workspace. If it does exist, it will set the key-value pair in _createdDataSets[widgetName] = dataset's Id in PowerBI.
    /// </summary>
    /// <param name="widgetName">The name of the widget that is associated to a specific visualization store.</param>
    /// <returns>A boolean based on if dataset already exists, false means the dataset has not been created yet in PowerBI. True means dataset with such widget exists in Power BI.</returns>
    private bool GetDatasetByName(string widgetName)
    {
        // Lists every dataset in the workspace on each call; a workspace id that is not a valid
        // Guid makes the Guid constructor throw, and this method does not catch it.
        Datasets datasets = _client!.Datasets.GetDatasetsInGroup(new Guid(_workspaceId!));

        if (datasets.Value != null)
        {
            foreach (var item in datasets.Value)
            {
                // The match is exact and case-sensitive, and the first dataset with that name wins
                // when several share it.
                if (item.Name == widgetName)
                {
                    // Adds or overwrites, so a dataset recreated in the workspace under a new id
                    // replaces the stale id in the map.
                    if (!_createdDataSets!.ContainsKey(item.Name))
                    {
                        _createdDataSets.Add(widgetName, item.Id);
                    }
                    else
                    {
                        _createdDataSets[widgetName] = item.Id;
                    }
                    return true;
                }
            }
        }

        _createdDataSets!.Remove(widgetName);
        return false;
    }

    /// <summary>
    /// Create a new streaming dataset using the Power BI REST API.
    /// </summary>
    /// <param name="widgetName">The name of the widget that is associated to a specific visualization store.</param>
    /// <param name="item">The work item that corresponds to the widget</param>
    private void CreateDatasetFromWidget(string widgetName, ExporterWorkItem item)
    {
        try
        {
            // Prevents a second create for a widget that already has an id in the map.
            if (!_createdDataSets!.ContainsKey(widgetName))
            {
                _logger!.LogInformation("Creating a new streaming dataset for chart '{ChartName}'.", widgetName);

                // Set columns for the new dataset
                IList<Column> columns = new List<Column>();
                columns.Add(new Column("Timestamp", "DateTime"));

                // We assume the data type of the chart is integer, so set all datatypes to Int64.
                for (int i = 0; i < item.Values.Count; i++)
                {
                    // Adds one Int64 column per value name in this work item, in order; the schema
                    // is taken from this one item only.
                    columns.Add(new Column(item.Values[i].Item1, "Int64"));
                }

                // Set table and define the schema for the new dataset
                var table = new Table(widgetName, columns);
                IList<Table> tables = new List<Table>();
                tables.Add(table);
                
                // The dataset and its single table both take the widget name, and PushStreaming
                // mode makes it a streaming dataset that accepts rows posted through the API.
                CreateDatasetRequest createDatasetRequest = new CreateDatasetRequest(widgetName, tables)
                {
                    DefaultMode = DatasetMode.PushStreaming
                };

                var response = _client!.Datasets.PostDatasetInGroup(new Guid(_workspaceId!), createDatasetRequest);
                var dataset = response.Value;
                _createdDataSets.Add(widgetName, dataset.Id);
                _logger.LogInformation("The dataset for chart '{ChartName}' was created successfully.", widgetName);
            }
        }
        catch (Exception e)
        {
            var sb = new StringBuilder();
            e.WriteTo(sb);
            var errMsg = "Exception occurred while creating a new streaming dataset from chart data " + widgetName + ": " + sb.ToString();
            _logger!.LogError(errMsg);
        }
    }

    /// <summary>
    /// Pushes the widget data to the appropriate dataset declared by the given datasetId.
    /// </summary>
    /// <param name="widgetName">The name of the widget that is associated to a specific visualization store.</param>
    /// <param name="datasetId">The table name</param>
    /// <param name="workItem">The work item that corresponds to the widget</param>
    public void PushWidgetDataToPowerBi(string widgetName, string datasetId, ExporterWorkItem workItem)
    {
        try
        {
            // The timestamp is read as Unix seconds, and the cast drops any fraction: 90.7 becomes
            // 90 seconds after the epoch, sent as a UTC DateTime.
            var row = new Dictionary<string, object>
            {
                { "Timestamp", DateTimeOffset.FromUnixTimeSeconds((long)workItem.Timestamp).UtcDateTime }
            };

            // Each value is stored under its name through the indexer, so a repeated name keeps
            // the last value, and a value named Timestamp replaces the time.
            foreach (var pair in workItem.Values)
            {
                // Convert.ToInt64 rounds a floating value to the nearest integer, with ties to
                // even, so 2.5 becomes 2 and 3.5 becomes 4.
                row[pair.Item1] = Convert.ToInt64(pair.Item2);
            }

            PostRowsRequest postRowsRequest = new PostRowsRequest();
            postRowsRequest.Rows.Add(row);

            // Passes the widget name as the table name, which matches the table created in
            // CreateDatasetFromWidget; each call posts exactly one row.
            _client!.Datasets.PostRowsInGroup(new Guid(_workspaceId!), datasetId, widgetName, postRowsRequest);

        }
        catch (Exception e)
        {
            var sb = new StringBuilder();
            e.WriteTo(sb);
            var errMsg = "Exception occurred while pushing live data for chart '" + widgetName + "' to existing Power BI streaming dataset: " + sb.ToString();
            _logger!.LogError(errMsg);
        }
    }
}
