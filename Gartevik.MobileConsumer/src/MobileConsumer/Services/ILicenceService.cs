using System.Threading.Tasks;
using Gartevik.Shared.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The licence record of this build (App.LicenceKey), with the update check.
    /// </summary>
    public interface ILicenceService
    {
        Task<Licence> GetRecord();
    }
}
