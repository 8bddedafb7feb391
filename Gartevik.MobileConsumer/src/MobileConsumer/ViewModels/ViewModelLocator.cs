/*
 * Central TinyIoC container for the app. The static constructor registers each listed view model
 * as a singleton and maps service interfaces to implementations. Resolve hands out instances to
 * views and to helpers such as AzureNotificationFunctions. Views opt in to automatic binding
 * through the AutoWireViewModel attached property; its change handler derives the view model type
 * from the view's type name and sets an instance as BindingContext. Cleanup and CleanupAll replace
 * view model registrations, so the next resolve builds a fresh instance. The container exists once
 * the static constructor has run, which happens on first use of any member.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TinyIoC;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.ViewModels
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// CleanupAll resets only the types in this list.
        /// </summary>
        private static List<Type> _viewModelList;
        private static TinyIoCContainer _container;

        /// <summary>
        /// Changed only by UpdateDependencies or by direct assignment.
        /// </summary>
        public static bool UseMockService { get; set; }

        /// <summary>
        /// The change handler ignores the new value. Setting this to true from the default false
        /// wires a view model, and any later change wires again.
        /// </summary>
        public static readonly BindableProperty AutoWireViewModelProperty =
                    BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        static ViewModelLocator()
        {
            _viewModelList = new List<Type>() {
                typeof(LoginViewModel),
                typeof(AppShellViewModel),
                typeof(HomeViewModel),
                typeof(HomeBackendViewModel),
                typeof(TenantOutletViewModel),
                typeof(BookingItemViewModel),
                typeof(NewBookingViewModel),
                typeof(BrowseViewModel),
                typeof(SettingsViewModel),
                typeof(AppShellBackendViewModel),
                typeof(BookingDetailViewModel),
                typeof(ProAccountSettingsViewModel),
                typeof(MyProfileViewModel),
                typeof(ProBookingItemViewModel),
                typeof(ProTenantOutletViewModel),
                typeof(ProTimeOffViewModel),
                typeof(ConsumerMemberQrCodeViewModel),
                typeof(EventDetailViewModel),
                typeof(EventViewModel),
                typeof(MemberRequestViewModel),
                typeof(CommunityViewModel),
                typeof(OTPViewModel),
                typeof(DeleteMyAccountViewModel),
                typeof(QueryArticleViewModel),
                typeof(ArticleDetailViewModel),
                typeof(NewBookingPopupViewModel),
                typeof(ConsumerMemberSearchViewModel),
                typeof(BookingPaymentViewModel),
                typeof(BookingSessionSummaryPopupViewModel),
            };

            try
            {
                _container = new TinyIoCContainer();

                // View models
                foreach (var v in _viewModelList)
                {
                    // AsSingleton makes each view model type resolve to one shared instance until
                    // Cleanup replaces its registration.
                    _container.Register(v).AsSingleton();
                }

                //services
                _container.Register<Gartevik.Core.Services.INavigationService, Services.NavigationService>();
                _container.Register<Gartevik.Core.Services.IDialogService, Gartevik.Core.Services.DialogService>();
                _container.Register<Gartevik.Core.Services.IIdentityService, Services.IdentityService>();
                _container.Register<Gartevik.Core.Services.IRequestProvider, Services.RequestProvider>();
                _container.Register<Services.ISettingsService, Services.SettingsService>();
                _container.Register<IConsumerSessionService, Services.ConsumerSessionService>();
                _container.Register<IConsumerService, ConsumerService>();
                _container.Register<IThemeService, ThemeService>();
                _container.Register<IOTPService, OTPService>();

                _container.Register<IMobileNotificationService, MobileNotificationService>();
                _container.Register<IAzureNotificationDeviceInstallationService, AzureNotificationDeviceInstallationService>();
                _container.Register<IPushNotificationActionService, PushNotificationActionService>();
                _container.Register<IGenericService, GenericService>();
                _container.Register<IBookingSlotService, BookingSlotService>();
                _container.Register<IBookingService, BookingService>();
                _container.Register<ITenantOutletService, TenantOutletService>();
                _container.Register<IMobileNotificationReadService, MobileNotificationReadService>();
                _container.Register<IBookingItemService, BookingItemService>();
                _container.Register<ITenantOutletMemberService, TenantOutletMemberService>();
                _container.Register<ISystemDurationPatternService, SystemDurationPatternService>();
                _container.Register<IOccurrenceService, OccurrenceService>();
                _container.Register<ITimeOffService, TimeOffService>();
                _container.Register<IEventAttendanceService, EventAttendanceService>();
                _container.Register<IEventService, EventService>();
                _container.Register<ICommunityService, CommunityService>();
                _container.Register<IMemberRequestService, MemberRequestService>();
                _container.Register<IConsumerMemberDeleteService, ConsumerMemberDeleteService>();
                _container.Register<IUserCommentService, UserCommentService>();
                _container.Register<IUserReactionService, UserReactionService>();
                _container.Register<IUserArticleReadService, UserArticleReadService>();
                _container.Register<IConsumerMemberService, ConsumerMemberService>();
                _container.Register<IPaymentRequestService, PaymentRequestService>();
                _container.Register<IMembershipService, MembershipService>();
                _container.Register<IMembershipAgeGroupService, MembershipAgeGroupService>();
                _container.Register<IMembershipPriceService, MembershipPriceService>();
                _container.Register<ILicenceService, LicenceService>();
                _container.Register<IPasswordRecoveryService, PasswordRecoveryService>();
            }
            catch (Exception ex)
            {
                // Handling the failure here keeps it from escaping the static constructor as a
                // TypeInitializationException, which would make every later use of the class fail.
                // Registrations made before the failing one remain.
                ExceptionHandler.HandleException(ex);
            }
        }

        public static void CleanupAll()
        {
            try
            {
                // Later resolves get new instances, dropping state held by the old ones. Views
                // already bound keep the instance they were given.
                foreach (var v in _viewModelList)
                {
                    Cleanup(v, asSingleton: true);
                }

            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            try
            {
                return (bool)bindable.GetValue(ViewModelLocator.AutoWireViewModelProperty);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            try
            {
                bindable.SetValue(ViewModelLocator.AutoWireViewModelProperty, value);
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Only records the flag; the registrations made in the static constructor are left as they
        /// are.
        /// </summary>
        public static void UpdateDependencies(bool useMockServices)
        {
            try
            {
                if (useMockServices)
                {
                    UseMockService = true;
                }
                else
                {
                    UseMockService = false;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Adds a singleton mapping after startup; resolving TInterface then yields the one shared
        /// T instance.
        /// </summary>
        public static void RegisterSingleton<TInterface, T>() where T : class, TInterface
            where TInterface : class
        {
            try
            {
                _container.Register<TInterface, T>().AsSingleton();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        public static T Resolve<T>() where T : class
        {
            try
            {
                return _container.Resolve<T>();
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        /// <summary>
        /// Unregistering drops the cached singleton, so the next Resolve constructs a new instance.
        /// With asSingleton false, the type is registered with the container's default lifetime
        /// instead.
        /// </summary>
        public static void Cleanup(Type cleanupType, bool asSingleton = true)
        {
            try
            {
                _container.Unregister(cleanupType);
                if (asSingleton)
                {
                    _container.Register(cleanupType).AsSingleton();
                }
                else
                {
                    _container.Register(cleanupType);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                // Only Xamarin.Forms elements have a BindingContext to set; any other bindable
                // object is ignored.
                var view = bindable as Element;
                if (view == null)
                {
                    return;
                }

                var viewType = view.GetType();
                // Example: "Gartevik.MobileConsumer.Views.LoginView" becomes
                // "Gartevik.MobileConsumer.ViewModels.LoginView", and the appended "Model" gives
                // "LoginViewModel".
                var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
                var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
                var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);

                // Using the assembly-qualified name makes Type.GetType search the view's own
                // assembly. A view with no matching view model class is left unbound, with no
                // error.
                var viewModelType = Type.GetType(viewModelName);
                if (viewModelType == null)
                {
                    return;
                }
                var viewModel = _container.Resolve(viewModelType);
                view.BindingContext = viewModel;
            }
            catch (Exception exception)
            {
                ExceptionHandler.LogException(exception);
                throw exception;
            }
        }
    }
}
