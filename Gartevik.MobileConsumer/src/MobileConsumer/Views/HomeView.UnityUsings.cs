using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Converters;
using Gartevik.Core.Model;
using Gartevik.Core.Services;
using Gartevik.Core.Utilities;
using Gartevik.Core.ViewModels;
using Gartevik.Shared.Enums;
using Unity;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPageBase
    {
    }
}
