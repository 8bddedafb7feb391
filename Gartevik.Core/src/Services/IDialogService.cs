using System.Threading.Tasks;

namespace Gartevik.Core.Services
{
    /// <summary>
    /// An alert the caller can await until it is dismissed.
    /// </summary>
    public interface IDialogService
    {
        Task ShowAlertAsync(string message, string title, string buttonLabel);
    }
}
