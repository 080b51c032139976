/*
 * Creates, lists, renames and deletes the API keys of one deployment, and checks a given key
 * against the keys of all deployments. Each user-facing call first resolves the deployment for the
 * user, then looks for keys only within it, so a key id from another deployment is reported as not
 * found. Every change is saved immediately.
 */
using System.Security.Cryptography;
using Aldator.Modules.WebService.DataLayer.EfCode;

namespace Aldator.Modules.WebService.ServiceLayer.ApiKey
{
    /// <summary>An API key of a deployment; <see cref="Key"/> is the value that callers of the messaging API give.</summary>
    public class ApiKeyDetails
    {
        public int Id { get; set; }
        public string? Description { get; set; }
        public string Key { get; set; } = null!;
    }

    public class ModifyApiKeyDetails
    {
        public string? Description { get; set; }
    }

    public interface IApiKeyService
    {
        ApiKeyDetails AddNewApiKey(string userId, ExternalDeploymentKey key, string? description);
        ApiKeyDetails GetApiKey(string userId, ExternalDeploymentKey key, int apiKeyId);
        IEnumerable<ApiKeyDetails> GetAllApiKeys(string userId, ExternalDeploymentKey key);
        void UpdateDescription(string userId, ExternalDeploymentKey key, int apiKeyId, string? description);
        void DeleteApiKey(string userId, ExternalDeploymentKey key, int apiKeyId);
        bool ValidateApiKey(string apiKey);
    }

    /// <summary>
    /// API keys of deployments: 40 hexadecimal characters each. InvalidOperationException when the user cannot reach
    /// the deployment, KeyNotFoundException when the deployment has no such key.
    /// </summary>
    public class ApiKeyService : IApiKeyService
    {
        private readonly DataContext _context;
        public ApiKeyService(DataContext context) { _context = context; }

        public ApiKeyDetails AddNewApiKey(string userId, ExternalDeploymentKey key, string? description)
        {
            var deployment = _context.GetDeployment(userId, key);
            // 20 bytes from the cryptographic random generator become 40 lowercase hex digits; for
            // example, the bytes 0x0A 0xFF give "0aff".
            var apiKey = new DataLayer.EfClasses.ApiKey {
                DeploymentId = deployment.DeploymentId, Description = description,
                KeyValue = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant()
            };
            _context.ApiKeys.Add(apiKey);
            _context.SaveChanges();
            return Details(apiKey);
        }

        public ApiKeyDetails GetApiKey(string userId, ExternalDeploymentKey key, int apiKeyId) => Details(Find(userId, key, apiKeyId));

        public IEnumerable<ApiKeyDetails> GetAllApiKeys(string userId, ExternalDeploymentKey key)
        {
            var deployment = _context.GetDeployment(userId, key);
            // Sorted by id; AsEnumerable lets Details, a plain C# method, run in memory.
            return _context.ApiKeys.Where(k => k.DeploymentId == deployment.DeploymentId).OrderBy(k => k.ApiKeyId).AsEnumerable().Select(Details).ToList();
        }

        public void UpdateDescription(string userId, ExternalDeploymentKey key, int apiKeyId, string? description)
        {
            Find(userId, key, apiKeyId).Description = description;
            _context.SaveChanges();
        }

        public void DeleteApiKey(string userId, ExternalDeploymentKey key, int apiKeyId)
        {
            _context.ApiKeys.Remove(Find(userId, key, apiKeyId));
            _context.SaveChanges();
        }

        /// <summary>Whether the key belongs to some deployment.</summary>
        public bool ValidateApiKey(string apiKey) =>
            !string.IsNullOrEmpty(apiKey) && _context.ApiKeys.Any(k => k.KeyValue == apiKey);

        /// <summary>
        /// Both the deployment and the id must match, so an unknown id and a key of another
        /// deployment both end in KeyNotFoundException.
        /// </summary>
        private DataLayer.EfClasses.ApiKey Find(string userId, ExternalDeploymentKey key, int apiKeyId)
        {
            var deployment = _context.GetDeployment(userId, key);
            return _context.ApiKeys.SingleOrDefault(k => k.DeploymentId == deployment.DeploymentId && k.ApiKeyId == apiKeyId)
                ?? throw new KeyNotFoundException($"API key {apiKeyId} was not found.");
        }

        private static ApiKeyDetails Details(DataLayer.EfClasses.ApiKey k) => new() { Id = k.ApiKeyId, Description = k.Description, Key = k.KeyValue };
    }
}
