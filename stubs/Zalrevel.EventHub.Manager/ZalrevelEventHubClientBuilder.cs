// Stand-in for the maker's event-hub client builder (the cloud event hub can't be had here). The
// client it builds writes to a local file, so there is no connection to test and nothing to cache:
// those settings are accepted and ignored.
using System.Linq;
using Zalrevel.EventHub.Manager.Services.ZalrevelEventHubClientService;

namespace Zalrevel.EventHub.Manager
{
    public class ZalrevelEventHubClientBuilder
    {
        private string _connectionString;

        public ZalrevelEventHubClientBuilder UseCaching(bool useCaching)
        {
            return this;
        }

        public ZalrevelEventHubClientBuilder SetConnectionString(string connectionString)
        {
            _connectionString = connectionString;
            return this;
        }

        public ZalrevelEventHubClientBuilder DisableEventHubClienConnectionTest()
        {
            return this;
        }

        /// <summary>
        /// The events go to "EntityPath.jsonl" in the current directory, EntityPath taken from the
        /// connection string.
        /// </summary>
        public IZalrevelEventHubClient Build()
        {
            var entityPath = _connectionString.Split(';')
                .Select(part => part.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && pair[0].Trim() == "EntityPath")
                .Select(pair => pair[1].Trim())
                .Single();

            return new ZalrevelEventHubFileClient(entityPath + ".jsonl");
        }
    }
}
