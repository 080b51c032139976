// Stand-in for the Power BI REST client (Microsoft.PowerBI.Api, not served here): a client for one
// service address whose datasets operations keep the push datasets and the rows they are sent.
using System.Collections.Concurrent;
using Microsoft.PowerBI.Api.Models;

namespace Microsoft.PowerBI.Api;

public class PowerBIClient : IDisposable
{
    /// <summary>The workspaces of each service address, as this process has been sent them.</summary>
    private static readonly ConcurrentDictionary<string, Service> _services = new();

    public PowerBIClient(string accessToken, Uri? baseUri, Guid? servicePrincipalProfile)
    {
        if (string.IsNullOrEmpty(accessToken)) throw new ArgumentException("A Power BI client needs an access token.", nameof(accessToken));
        BaseUri = baseUri ?? new Uri("https://api.powerbi.com/");
        Datasets = new DatasetsOperations(_services.GetOrAdd(BaseUri.ToString(), _ => new Service()));
    }

    public Uri BaseUri { get; }

    public DatasetsOperations Datasets { get; }

    /// <summary>The datasets a service address holds in a workspace (for reading back what was sent).</summary>
    public static IReadOnlyList<Dataset> GetStoredDatasets(Uri baseUri, Guid groupId) =>
        _services.TryGetValue(baseUri.ToString(), out var service) ? service.Group(groupId).Values.Select(d => d.Dataset).ToList() : new List<Dataset>();

    /// <summary>The rows posted to a table of a dataset.</summary>
    public static IReadOnlyList<object> GetStoredRows(Uri baseUri, Guid groupId, string datasetId, string tableName) =>
        _services.TryGetValue(baseUri.ToString(), out var service) && service.Group(groupId).TryGetValue(datasetId, out var stored)
            && stored.Rows.TryGetValue(tableName, out var rows) ? rows.ToList() : new List<object>();

    public void Dispose() { }

    internal sealed class StoredDataset(Dataset dataset, IEnumerable<string> tables)
    {
        public Dataset Dataset { get; } = dataset;
        public ConcurrentDictionary<string, ConcurrentQueue<object>> Rows { get; } = new(tables.Select(t => new KeyValuePair<string, ConcurrentQueue<object>>(t, new())));
    }

    internal sealed class Service
    {
        private readonly ConcurrentDictionary<Guid, ConcurrentDictionary<string, StoredDataset>> _groups = new();
        public ConcurrentDictionary<string, StoredDataset> Group(Guid groupId) => _groups.GetOrAdd(groupId, _ => new());
    }
}

/// <summary>The dataset calls of a workspace ("group").</summary>
public class DatasetsOperations
{
    private readonly PowerBIClient.Service _service;

    internal DatasetsOperations(PowerBIClient.Service service)
    {
        _service = service;
    }

    public Datasets GetDatasetsInGroup(Guid groupId) =>
        new() { Value = _service.Group(groupId).Values.Select(d => d.Dataset).ToList() };

    public DatasetResponse PostDatasetInGroup(Guid groupId, CreateDatasetRequest dataset)
    {
        if (dataset.Tables == null || dataset.Tables.Count == 0) throw new ArgumentException("A push dataset needs at least one table.", nameof(dataset));
        var created = new Dataset { Id = Guid.NewGuid().ToString(), Name = dataset.Name, DefaultMode = dataset.DefaultMode };
        _service.Group(groupId)[created.Id] = new PowerBIClient.StoredDataset(created, dataset.Tables.Select(t => t.Name));
        return new DatasetResponse { Value = created };
    }

    public void PostRowsInGroup(Guid groupId, string datasetKey, string tableName, PostRowsRequest requestMessage)
    {
        if (!_service.Group(groupId).TryGetValue(datasetKey, out var stored)) throw new InvalidOperationException($"Dataset {datasetKey} is not in workspace {groupId}.");
        if (!stored.Rows.TryGetValue(tableName, out var rows)) throw new InvalidOperationException($"Dataset {datasetKey} has no table {tableName}.");
        foreach (var row in requestMessage.Rows) rows.Enqueue(row);
    }
}
