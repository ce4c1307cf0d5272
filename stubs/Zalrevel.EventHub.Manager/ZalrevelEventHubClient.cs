// Stand-in for the maker's event-hub client (the cloud event hub can't be had here): each event
// is serialized to one JSON line and appended to a local file.
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Zalrevel.Events.Models.Base;

namespace Zalrevel.EventHub.Manager.Services.ZalrevelEventHubClientService
{
    public interface IZalrevelEventHubClient
    {
        Task SendEventsAsync<T>(Event<T> first, params Event<T>[] events) where T : class;
    }

    internal class ZalrevelEventHubFileClient : IZalrevelEventHubClient
    {
        private static readonly object FileLock = new object();

        private readonly string _path;

        public ZalrevelEventHubFileClient(string path)
        {
            _path = Path.GetFullPath(path);
        }

        public Task SendEventsAsync<T>(Event<T> first, params Event<T>[] events) where T : class
        {
            var lines = new[] { first }.Concat(events).Select(e => JsonConvert.SerializeObject(e) + "\n");

            lock (FileLock)
                File.AppendAllText(_path, string.Concat(lines));

            return Task.CompletedTask;
        }
    }
}
