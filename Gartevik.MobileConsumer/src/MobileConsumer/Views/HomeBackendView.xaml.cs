/*
 * Connects a calendar home page to its view model, which decides which calendar layout is shown
 * and where the agenda list and the day calendar scroll to. Event subscriptions are made in
 * OnAppearing and dropped in OnDisappearing, so view-model requests reach the page only while it
 * is on screen. Scrolling the agenda list sends its first visible item index back to the view
 * model. Every handler catches its exceptions and passes them to ExceptionHandler instead of
 * letting them escape.
 */
using System;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeBackendView : ContentPageBase
    {
        /// <summary>
        /// Re-cast on every access; yields null when the page has no view model or it is of another
        /// type, which is why the lifecycle methods check it.
        /// </summary>
        private HomeBackendViewModel _homeBackendViewModel => ViewModelBase as HomeBackendViewModel;

        public HomeBackendView()
        {
            try
            {
                // BuildPage runs before InitializeComponent, so the XAML-named elements are not
                // yet assigned while it executes.
                BuildPage();
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
       
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Removing before adding keeps exactly one subscription when the page appears
                // several times without a matching disappear.
                collectionViewAgenda.Scrolled -= CollectionViewAgenda_Scrolled;
                collectionViewAgenda.Scrolled += CollectionViewAgenda_Scrolled;
                
                if (_homeBackendViewModel != null)
                {
                    _homeBackendViewModel.OnHorizontalCalendarScrollToDateRequested -= _homeBackendViewModel_OnHorizontalCalendarScrollToDateRequested;
                    _homeBackendViewModel.OnHorizontalCalendarScrollToDateRequested += _homeBackendViewModel_OnHorizontalCalendarScrollToDateRequested;

                    _homeBackendViewModel.OnAgendaCalendarScrollToDateRequested -= _homeBackendViewModel_OnAgendaCalendarScrollToDateRequested;
                    _homeBackendViewModel.OnAgendaCalendarScrollToDateRequested += _homeBackendViewModel_OnAgendaCalendarScrollToDateRequested;

                    _homeBackendViewModel.OnCurrentCalendarViewChanged -= _homeBackendViewModel_OnCurrentCalendarViewChanged;
                    _homeBackendViewModel.OnCurrentCalendarViewChanged += _homeBackendViewModel_OnCurrentCalendarViewChanged;
                }    
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Disappearing undoes each subscription made in OnAppearing, so a hidden page
                // neither handles scrolls nor reacts to view-model requests.
                collectionViewAgenda.Scrolled -= CollectionViewAgenda_Scrolled;

                if (_homeBackendViewModel != null)
                {
                    _homeBackendViewModel.OnAgendaCalendarScrollToDateRequested -= _homeBackendViewModel_OnAgendaCalendarScrollToDateRequested;
                    _homeBackendViewModel.OnHorizontalCalendarScrollToDateRequested -= _homeBackendViewModel_OnHorizontalCalendarScrollToDateRequested;
                    _homeBackendViewModel.OnCurrentCalendarViewChanged -= _homeBackendViewModel_OnCurrentCalendarViewChanged;
                }  
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void _homeBackendViewModel_OnAgendaCalendarScrollToDateRequested(object sender, AgendaItem e)
        {
            try
            {
                // A null agenda item means there is nothing to scroll to, so the request is
                // ignored.
                if (e == null)
                {
                    return;
                }

                // Places the requested item at the top of the list without animation.
                collectionViewAgenda.ScrollTo(e, position: ScrollToPosition.Start, animate : false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void _homeBackendViewModel_OnHorizontalCalendarScrollToDateRequested(object sender, DateTimeOffset e)
        {
            try
            {
                // Moves the day calendar to the date the view model asked for.
                this.calendarDay.FocusOnDate(e);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void CollectionViewAgenda_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            try
            {
                if (e == null)
                {
                    return;
                }

                // Feeds the list position back to the view model; a null view model here raises an
                // exception that the catch below reports.
                this._homeBackendViewModel.Agenda_FirstVisibleItemIndex = e.FirstVisibleItemIndex;
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        private void _homeBackendViewModel_OnCurrentCalendarViewChanged(object sender, Gartevik.Controls.CalendarView e)
        {
            try
            {
                // Swaps the hosted content to the view matching the chosen calendar mode; any
                // other value leaves the current content in place.
                switch (e)
                {
                    case Gartevik.Controls.CalendarView.Agenda:
                        this.contentView.Content = this.ContentView_Agenda;
                        break;
                    case Gartevik.Controls.CalendarView.Day:
                        this.contentView.Content = this.ContentView_Day;
                        break;
                    case Gartevik.Controls.CalendarView.Month:
                        this.contentView.Content = this.ContentView_Month;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
