using System.Net.Http;
using System.Threading.Tasks;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// HTTP calls to the backend with JSON bodies, sending the access token unless requireToken is
    /// false; header is an extra header value.
    /// </summary>
    public interface IRequestProvider
    {
        Task<TResult> GetAsync<TResult>(string uri, bool requireToken = true);

        Task<TResult> PostAsync<TResult>(string uri, object data, string header = "", bool requireToken = true);

        Task<HttpResponseMessage> PostAsync(string uri, object data, string header = "", bool requireToken = true);

        Task<TResult> PostAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true);

        Task<TResult> PutAsync<TResult>(string uri, TResult data, string header = "", bool requireToken = true);

        Task<TResult> PutAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true);

        Task DeleteAsync(string uri, bool requireToken = true);

        Task<TResult> DeleteAsync<TResult>(string uri, bool requireToken = true);

        Task<TResult> PatchAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true);
    }
}
