/*
 * Holds one application's database connection settings: cluster flag, host, port and credentials,
 * a connection string, target database, collection name and a license key.
 */
using MongoDB.Entities;

namespace DomainClasses.Models
{
    public class ConnSetting : Entity
    {
        public string App { get; set; }
        public bool IsCluster { get; set; }
        public string Database { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string CredentialDatabase { get; set; }
        public string CredentialUsername { get; set; }
        public string CredentialPassword { get; set; }
        public string ConnectionString { get; set; }
        public string TargetDatabase { get; set; }
        public string LicenseKey { get; set; }
        public string CollectionName { get; set; }
    }
}
