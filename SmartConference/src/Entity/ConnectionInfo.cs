/*
 * Holds the settings for a database connection: an endpoint, a key, a database id and a collection
 * id, all filled with fixed defaults by the constructor.
 */
namespace SmartConference.Entity
{
    class ConnectionInfo
    {
        public string endpoint { get; set; }
        public string masterKey { get; set; }
        public string databaseId { get; set; }
        public string collectionId { get; set; }

        public ConnectionInfo()
        {
            this.endpoint = "https://cosmos-account.example:443/";
            this.masterKey = "YOUR_MASTER_KEY";
            this.databaseId = "CosmosDBSample";
            this.collectionId = "SubscriptionKey";
        }
    }
}
