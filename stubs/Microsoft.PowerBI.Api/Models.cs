// Stand-in for the Power BI REST client's models (Microsoft.PowerBI.Api.Models, not served here).
namespace Microsoft.PowerBI.Api.Models;

public enum DatasetMode
{
    AsAzure,
    AsOnPrem,
    Push,
    Streaming,
    PushStreaming
}

public class Dataset
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public DatasetMode? DefaultMode { get; set; }
}

public class Datasets
{
    /// <summary>
    /// An unset Value is an empty list here, where the Power BI client's models leave it null.
    /// </summary>
    public IList<Dataset> Value { get; set; } = new List<Dataset>();
}

/// <summary>The answer to a dataset creation: the dataset as created.</summary>
public class DatasetResponse
{
    public Dataset Value { get; set; } = new();
}

public class Column(string name, string dataType)
{
    public string Name { get; set; } = name;
    public string DataType { get; set; } = dataType;
}

public class Table(string name, IList<Column> columns)
{
    public string Name { get; set; } = name;
    public IList<Column> Columns { get; set; } = columns;
}

public class CreateDatasetRequest(string name, IList<Table> tables)
{
    public string Name { get; set; } = name;
    public IList<Table> Tables { get; set; } = tables;
    public DatasetMode? DefaultMode { get; set; }
}

public class PostRowsRequest
{
    public IList<object> Rows { get; set; } = new List<object>();
}
