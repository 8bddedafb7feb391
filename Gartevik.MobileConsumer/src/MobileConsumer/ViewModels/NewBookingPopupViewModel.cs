/*
 * Drives the popup where a consumer builds and submits a booking for one booking item. It prepares
 * the booking from navigation data, fills in participants and products, keeps the total price
 * current and sends the result to the booking service. InitializeAsync must run first, because it
 * assigns Booking and BookingItem and resets the participant and product collections that the
 * other methods read. Participant edits go through a clone held in SelectedBookingParticipant and
 * are merged back on accept, while product quantity changes and participant changes each end in
 * CalculateBookingPrice. Price rows, wallets and products are fetched through a generic search
 * service using filter strings joined with ":and:", and the single/double toggle resizes and
 * reprices the participant list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Extensions;
using Gartevik.Core.Helpers;
using Gartevik.Core.Services;
using Gartevik.MobileConsumer.Services;
using Gartevik.Models;
using Gartevik.Shared.Enumerations;
using Xamarin.Forms;
using SystemDurationPattern = Gartevik.Shared.Enumerations.SystemDurationPattern;

namespace Gartevik.MobileConsumer.ViewModels
{
    public class NewBookingPopupViewModel : ViewModelBase
    {
        #region Service

        /// <summary>
        /// Used only by SaveBooking to insert or update the booking; the other lookups resolve
        /// IGenericService through ViewModelLocator at the time of each call.
        /// </summary>
        private readonly IBookingService BookingService;

        #endregion

        #region Properties

        private Booking _booking;
        public Booking Booking
        {
            get { return _booking; }
            set { _booking = value; OnPropertyChanged(nameof(Booking)); }
        }

        private BookingItem _bookingItem;
        public BookingItem BookingItem
        {
            get { return _bookingItem; }
            set { _bookingItem = value; OnPropertyChanged(nameof(BookingItem)); }
        }

        /// <summary>
        /// Set only by LoadWalletCredit, to a credit wallet with a positive balance, and cleared to
        /// null during setup.
        /// </summary>
        private Wallet _bookingWallet;
        public Wallet BookingWallet
        {
            get { return _bookingWallet; }
            set { _bookingWallet = value; OnPropertyChanged(nameof(BookingWallet)); }
        }



        /// <summary>
        /// When set, LoadPricePerConsumer restricts price rows to this occurrence price type; when
        /// null, no such filter is added.
        /// </summary>
        private OccurrencePriceType _occurrencePriceType;
        public OccurrencePriceType OccurrencePriceType
        {
            get { return _occurrencePriceType; }
            set { _occurrencePriceType = value; OnPropertyChanged(nameof(OccurrencePriceType)); }
        }

        /// <summary>
        /// Price row with no consumer and no membership, fetched by LoadDefaultPrice only when the
        /// item is priced per participant. Guests, and members without their own price, fall back
        /// to it. Assigning it raises no change notification.
        /// </summary>
        public BookingItemConsumerMemberPrice DefaultPrice { get; set; }

        #region Products

        /// <summary>
        /// Products offered for the current item, filled by LoadProducts; Booking.BookingProducts
        /// holds the per-booking entries built from them.
        /// </summary>
        private List<BookingItemProduct> _bookingItemProducts;
        public List<BookingItemProduct> BookingItemProducts
        {
            get { return _bookingItemProducts; }
            set { _bookingItemProducts = value; OnPropertyChanged(nameof(BookingItemProducts)); }
        }

        private bool _isProductListVisible;
        public bool IsProductListVisible
        {
            get { return _isProductListVisible; }
            set { _isProductListVisible = value; OnPropertyChanged(nameof(IsProductListVisible)); }
        }

        private bool _isProductsExpanded;
        public bool IsProductsExpanded
        {
            get { return _isProductsExpanded; }
            set { _isProductsExpanded = value; OnPropertyChanged(nameof(IsProductsExpanded)); }
        }

        private bool _isProductDetailVisible;
        /// <summary>
        /// Every assignment, even of an unchanged value, also broadcasts "ShowHideProduct" with
        /// this view model as sender.
        /// </summary>
        public bool IsProductDetailVisible
        {
            get { return _isProductDetailVisible; }
            set { _isProductDetailVisible = value; OnPropertyChanged(nameof(IsProductDetailVisible));
                MessagingCenter.Send(this, "ShowHideProduct");
            }
        }

        private BookingProduct _selectedBookingProduct;
        public BookingProduct SelectedBookingProduct
        {
            get { return _selectedBookingProduct; }
            set { _selectedBookingProduct = value; OnPropertyChanged(nameof(SelectedBookingProduct)); }
        }

        #endregion

        #region Participants

        private bool _isParticipantListVisible;
        public bool IsParticipantListVisible
        {
            get { return _isParticipantListVisible; }
            set { _isParticipantListVisible = value; OnPropertyChanged(nameof(IsParticipantListVisible)); }
        }

        private bool _isParticipantsExpanded;
        public bool IsParticipantsExpanded
        {
            get { return _isParticipantsExpanded; }
            set { _isParticipantsExpanded = value; OnPropertyChanged(nameof(IsParticipantsExpanded)); }
        }

        private bool _isParticipantDetailVisible;
        /// <summary>
        /// Besides the usual notification, every assignment broadcasts "ShowHideParticipant".
        /// GoBackAsync reads this flag to decide whether back closes the editor or leaves the page.
        /// </summary>
        public bool IsParticipantDetailVisible
        {
            get { return _isParticipantDetailVisible; }
            set { _isParticipantDetailVisible = value; 
                OnPropertyChanged(nameof(IsParticipantDetailVisible));
                MessagingCenter.Send(this, "ShowHideParticipant");
                }
        }

        /// <summary>
        /// The clone being edited in the participant editor; it is cleared to null once accepted.
        /// </summary>
        private BookingParticipant _selectedBookingParticipant;
        public BookingParticipant SelectedBookingParticipant
        {
            get { return _selectedBookingParticipant; }
            set { _selectedBookingParticipant = value; OnPropertyChanged(nameof(SelectedBookingParticipant)); }
        }

        /// <summary>
        /// Computed on each read and not raised by the participant list itself, so code that
        /// changes the list raises the notification by hand. It is false only when a maximum is set
        /// and reached: a maximum of 4 with 4 participants gives false, and a null BookingItem or a
        /// null maximum gives true.
        /// </summary>
        public bool CanAddParticipant
        {
            get
            {
                if (BookingItem != null && BookingItem.MaximumParticipants != null && (Booking.BookingParticipants.Count >= BookingItem.MaximumParticipants))
                    return false;

                return true;
            }
        }

        #endregion

        /// <summary>
        /// Each setter writes the matching Booking.IsDouble value (IsSingle writes the negation)
        /// but leaves the other backing field as it was, so callers set both. Only assigning true
        /// runs HandleSingleDoubleChanged, which resizes the participant list.
        /// </summary>
        public bool IsSingle { get { return _isSingle; } set { if (Booking != null) Booking.IsDouble = !value;  _isSingle = value; OnPropertyChanged(nameof(IsSingle)); if (value) HandleSingleDoubleChanged(); } }
        public bool IsDouble { get { return _isDouble; } set { if (Booking != null) Booking.IsDouble = value; _isDouble = value; OnPropertyChanged(nameof(IsDouble)); if (value) HandleSingleDoubleChanged(); } }

        /// <summary>
        /// Single is the starting mode until InitializeAsync sees a booking already marked double.
        /// </summary>
        private bool _isSingle = true, _isDouble;

        private bool _isEditing;
        /// <summary>
        /// InitializeAsync resets this to false. SaveBooking copies server-assigned fields back
        /// onto Booking and shows the creation messages only when it is false.
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            set { _isEditing = value; OnPropertyChanged(nameof(IsEditing)); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each expression-bodied getter builds a new Command on every read. The increment and
        /// decrement commands pass the tapped product with a step of plus or minus one.
        /// </summary>
        public ICommand CommandNewProduct => new Command(() => OnNewProductTapped());
        public ICommand CommandIncrementProduct => new Command<BookingProduct>((param) => ChangeProductQuantity(param, 1));
        public ICommand CommandDecrementProduct => new Command<BookingProduct>((param) => ChangeProductQuantity(param, -1));
        public ICommand CommandAcceptParticipant => new Command(() => OnAcceptParticipant());
        public ICommand CommandParticipantTapped => new Command<BookingParticipant>((param) => OnParticipantTapped(param));
        public ICommand CommandSearchConsumerMember => new Command(() => SearchConsumerMember());
        public ICommand CommandSaveBooking => new Command(() => SaveBooking());
        #endregion

        public NewBookingPopupViewModel(INavigationService navigationService, IBookingService bookingService) : base(navigationService)
        {
            BookingService = bookingService;

        }
        /// <summary>
        /// Handles two kinds of navigation data. A NewBookingPopupViewModelParameter sets up a
        /// fresh booking: it links the item, gives the booking a new GUID, replaces both
        /// collections with empty ones, prices and seeds participants, loads products and computes
        /// the total. A ConsumerMember is applied to the participant being edited. Any exception
        /// ends in ExceptionHandler.HandleException.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                await base.InitializeAsync(navigationData);

                //This is a new booking being made
                if (navigationData is NewBookingPopupViewModelParameter data)
                {
                    try
                    {
                        // The inner catch rethrows so the outer handler reports the error, while
                        // its finally clears IsLoading whether or not setup finished.
                        IsLoading = true;
                        IsEditing = false;
                        BookingWallet = null;
                        BookingItem = data.BookingItem;

                        // Booking is made to refer to the same item that this view model exposes
                        // before Booking itself is assigned.
                        data.Booking.BookingItem = data.BookingItem;
                        Booking = data.Booking;

                        Booking.GUID = Guid.NewGuid();
                        OccurrencePriceType = data.OccurrencePriceType;

                        // Both collections start empty, so participants or products carried on the
                        // passed booking are discarded; LoadProducts later replaces the product
                        // collection when the item has products.
                        Booking.BookingParticipants = new System.Collections.ObjectModel.ObservableCollection<BookingParticipant>();
                        Booking.BookingProducts = new System.Collections.ObjectModel.ObservableCollection<BookingProduct>();

                        //Load wallet if necessary
                        if (BookingItem.IsUpfrontPaymentRequired)
                            LoadWalletCredit();

                        // Awaited before any participant is priced, because the self and guest
                        // participants fall back to DefaultPrice.
                        await LoadDefaultPrice();

                        // The assignment doubles as the condition: the participant section is
                        // shown, and seeded, when the item has a minimum participant count or is
                        // priced per participant.
                        if (IsParticipantListVisible = BookingItem.MinimumParticipants != null || BookingItem.IsPricedPerParticipant)
                        {

                            if (!App.SettingsService.IsGuestUser)
                            {
                                BookingParticipant selfParticipant = BookingParticipant.CreateSelf();
                                ConsumerMember selfConsumer = await LoadSelfConsumerMember();

                                if (selfConsumer != null)
                                    selfParticipant.SetConsumerMember(selfConsumer);

                                var selfPrice = await LoadPricePerConsumer(selfParticipant.ConsumerID);

                                if (selfPrice != null)
                                    selfParticipant.SetBookingItemPrice(selfPrice, Booking.BookingPriceCoefficient);
                                else
                                    selfParticipant.SetBookingItemPrice(DefaultPrice, Booking.BookingPriceCoefficient);

                                selfParticipant.LineNo = 1;
                                Booking.BookingParticipants.Add(selfParticipant);
                            }

                            // Pads the list with guests up to the minimum. With a minimum of 3, a
                            // signed-in user's self entry is followed by Guest1 and Guest2, while
                            // a guest user gets three guests.
                            if (BookingItem.MinimumParticipants != null && BookingItem.MinimumParticipants > 0)
                            {
                                while (Booking.BookingParticipants.Count < BookingItem.MinimumParticipants)
                                {
                                    AddGuestParticipant();
                                }
                            }
                            IsParticipantsExpanded = true;
                        }


                        // Setting IsDouble to true runs HandleSingleDoubleChanged, which reprices
                        // and adds guests up to MaximumParticipants. IsSingle = false then writes
                        // the same double flag and, being false, runs nothing further.
                        if (Booking.IsDouble)
                        {
                            IsDouble = true;
                            IsSingle = false;
                        }

                        //Get Product list here
                        await LoadProducts();

                        // After products are loaded, the expander is resized and CanAddParticipant
                        // is re-raised because the list was filled above. The total is then
                        // computed from the final participants and products.
                        MessagingCenter.Send(this, "ForceExpanderResize");
                        OnPropertyChanged(nameof(CanAddParticipant));
                        CalculateBookingPrice();
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }

                // Only a selected participant can receive the member; without one the data is
                // ignored.
                if (navigationData is ConsumerMember cm && SelectedBookingParticipant != null)
                    BookingParticipantApplyConsumerMember(cm);


            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Pressing back while the participant editor is open accepts the edited participant and
        /// closes the editor instead of leaving the page, so the edits are kept rather than
        /// discarded.
        /// </summary>
        public override async Task GoBackAsync(object parameter = null, bool isAnimated = true)
        {
            try
            {
                if (IsParticipantDetailVisible)
                {
                    OnAcceptParticipant();
                    return;
                }

                await base.GoBackAsync(parameter, isAnimated);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Sets DefaultPrice only for per-participant pricing, fetching the generic row through
        /// LoadPricePerConsumer with no consumer. Errors are handled here, so setup continues with
        /// DefaultPrice unchanged.
        /// </summary>
        private async Task LoadDefaultPrice()
        {
            try
            {
                if (BookingItem.IsPricedPerParticipant)
                {
                    var defaultPrice = await LoadPricePerConsumer();
                    DefaultPrice = defaultPrice;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
        /// <summary>
        /// Fetches the signed-in consumer's member record live. Errors are logged and rethrown,
        /// which stops the rest of setup in InitializeAsync.
        /// </summary>
        private async Task<ConsumerMember> LoadSelfConsumerMember()
        {
            try
            {
                var iGenericService = ViewModelLocator.Resolve<IGenericService>();
                return await iGenericService.GetItemLiveAsync<ConsumerMember>(App.SettingsService.ConsumerID);
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
        /// <summary>
        /// Started without being awaited by InitializeAsync when the item requires upfront payment,
        /// so setup carries on while this runs. It searches the signed-in consumer's credit-type
        /// wallets, takes the last one returned and keeps it in BookingWallet only when its balance
        /// is above zero; otherwise BookingWallet stays null.
        /// </summary>
        private async void LoadWalletCredit()
        {
            try
            {
                BookingWallet = null;

                // The filter reads
                // ConsumerID:equals:<consumer>:and:SystemAccountingTransactionTypeID:equals:<credit
                // type value>.
                var searchParams = $"{nameof(Wallet.ConsumerID)}{":equals:"}{App.SettingsService.ConsumerID}" +
                                   $":and:{nameof(Wallet.SystemAccountingTransactionTypeID)}{":equals:"}{(int)SystemAccountingTransactionTypes.Credit}";


                var iGenericService = ViewModelLocator.Resolve<IGenericService>();
                var walletList = await iGenericService.GetItemsLiveAsync_Search<Wallet>(searchParams);

                if (walletList != null && walletList.Any())
                {
                    Wallet wallet = walletList.LastOrDefault();

                    if (wallet.Balance > 0)
                    {
                        BookingWallet = wallet;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Finds the price row in force at the booking's start: the item matches, EffectiveFrom is
        /// before StartAt, and EffectiveTo is null or after StartAt, so Booking.StartAt must have a
        /// value. With a consumer ID, the row must belong to that consumer; without one, both
        /// ConsumerID and MembershipID must be null, which yields the generic price. Results are
        /// requested in descending order and the first is returned, or null when nothing matches.
        /// Errors are logged and rethrown.
        /// </summary>
        private async Task<BookingItemConsumerMemberPrice> LoadPricePerConsumer(int? consumerID = null)
        {
            try
            {
                string searchParams = $"{nameof(BookingItemConsumerMemberPrice.BookingItemID)}{":equals:"}{BookingItem.ID}" +
                                        $":and:{nameof(BookingItemConsumerMemberPrice.EffectiveFrom)}{":less_than:"}{Booking.StartAt.Value.ToHttpParameterDateTime()}" +
                                        $":and:({nameof(BookingItemConsumerMemberPrice.EffectiveTo)}{":isnull:" + ":or:"}{nameof(BookingItemConsumerMemberPrice.EffectiveTo)}{":greater_than:"}{Booking.StartAt.Value.ToHttpParameterDateTime()})";

                // The occurrence price type filter is added only when one came with the navigation
                // data.
                if(OccurrencePriceType != null)
                    searchParams += $":and:{nameof(BookingItemConsumerMemberPrice.OccurrencePriceTypeID)}{":equals:"}{OccurrencePriceType.ID}";

                if(consumerID != null)
                {
                    searchParams += $":and:{nameof(BookingItemConsumerMemberPrice.ConsumerID)}{":equals:"}{consumerID.Value}";
                }
                else
                    searchParams += $":and:{nameof(BookingItemConsumerMemberPrice.ConsumerID)}{":isnull:"}" +
                                   $":and:{nameof(BookingItemConsumerMemberPrice.MembershipID)}{":isnull:"}";


                var iGenericService = ViewModelLocator.Resolve<IGenericService>();
                var priceList = await iGenericService.GetItemsLiveAsync_Search<BookingItemConsumerMemberPrice>(searchParams, sort_order: ApiSortOrder.DESC);

                return priceList?.FirstOrDefault();
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
        /// <summary>
        /// Participants are checked before products; the first failing check shows its own message
        /// and stops validation.
        /// </summary>
        private bool ValidateBooking()
        {
            try
            {
                if (!ValidateParticipants())
                    return false;

                if (!ValidateProducts())
                    return false;


                return true;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
        /// <summary>
        /// Declared async void because it is bound to a command. The IsBusy check drops repeated
        /// taps while a save is in progress.
        /// </summary>
        private async void SaveBooking()
        {
            if (IsBusy)
                return;

            try
            {
                // Early returns, such as a failed validation, still pass through finally, which
                // clears both flags.
                IsBusy = IsLoading = true;

                //Validate booking first
                if (!ValidateBooking())
                    return;

                //We are aware of convert from device date time to booking item time
                var timeDifference = DateTimeOffset.Now.Offset - Booking.UtcOffset;

                //Now send convert the Booking DateTime to the related booking item date
                var newBooking = Booking.Clone();
                // Times are converted on a clone, so the bound Booking keeps its device times. For
                // minute-based items, the time picked on the device is kept as wall-clock time at
                // the item's offset. With a device offset of +02:00 and a booking offset of
                // +00:00, the difference is 2 hours, so 10:00+02:00 becomes 12:00+02:00 and then
                // 10:00+00:00. Night patterns reach the same wall-clock result by attaching the
                // booking offset to the unchanged date and time; any other pattern keeps the
                // cloned times.
                if (BookingItem.BookingDurationPattern == SystemDurationPattern.Minutes)
                {
                    newBooking.StartAt = Booking.StartAt.Value.Add(timeDifference).ToOffset(Booking.UtcOffset);
                    newBooking.EndAt = Booking.EndAt.Value.Add(timeDifference).ToOffset(Booking.UtcOffset);
                }
                else if (BookingItem.BookingDurationPattern == SystemDurationPattern.Night ||
                         BookingItem.BookingDurationPattern == SystemDurationPattern.NightBlock)
                {
                    newBooking.StartAt = new DateTimeOffset(Booking.StartAt.Value.DateTime, Booking.UtcOffset);
                    newBooking.EndAt = new DateTimeOffset(Booking.EndAt.Value.DateTime, Booking.UtcOffset);
                }

                // Only products with a positive quantity are sent; the bound Booking keeps its
                // full product list.
                newBooking.BookingProducts = new System.Collections.ObjectModel.ObservableCollection<BookingProduct>(newBooking.BookingProducts.Where(x => x.Quantity > 0));

                // A null result skips every message and navigation, leaving the popup open.
                var booking = await BookingService.InsertOrUpdate(newBooking);

                if (booking != null)
                {
                    // For a new booking, the server-assigned values are copied onto the bound
                    // Booking, which is the object the payment page receives below.
                    if (!IsEditing)
                    {
                        Booking.TransactionNo = booking.TransactionNo;
                        Booking.ID = booking.ID;
                        Booking.SystemBookingStatusID = booking.SystemBookingStatusID;
                        Booking.CreatedDate = booking.CreatedDate;
                        Booking.CreatedBy = booking.CreatedBy;
                        Booking.UpfrontPaymentDeadlineDateTime = booking.UpfrontPaymentDeadlineDateTime;
                        Booking.BookingItem_Name = BookingItem.Name;
                        Booking.IsPaid = booking.IsPaid;
                        Booking.PaidAt = booking.PaidAt;
                        Booking.AmountDue = booking.AmountDue;
                        Booking.AmountPaid = booking.AmountPaid;

                        string message = "";

                        //If booking is awaiting payment then go to payment page
                        if (Booking.SystemBookingStatusID == (int)SystemBookingStatuses.AwaitingPayment)
                        {
                            // An awaiting-payment booking needs UpfrontPaymentDeadlineDateTime.
                            // The message fills {0} with the currency symbol and the amount due to
                            // two decimals, and {1} with the deadline in local time as H:mm, such
                            // as 9:05.
                            message = Translator.Translate("MSG_BookingCreated_AwaitingPayment_Title");
                            await CoreMessageDialog.ShowAsync($"{Translator.Translate("MSG_BookingCreated_AwaitingPayment")}".Replace("{0}", $"{Booking.Currency_Symbol} {Booking.AmountDue:N2}").Replace("{1}", Booking.UpfrontPaymentDeadlineDateTime.Value.ToLocalTime().ToString("H:mm")), message, "OK");

                            // The payment page gets the updated Booking with NavigateToPayment set
                            // to false, after the back stack is cleared.
                            var data = new BookingPaymentViewModelParameter
                            {
                                Booking = Booking,
                                NavigateToPayment = false
                            };

                            //Remove new booking page
                            await RemoveBackStackAsync();

                            //Go to payment
                            await NavigateToAsync<BookingPaymentViewModel>(data);

                        }
                        else
                        {
                            message = Translator.Translate("MSG_BookingCreated_Title");
                            await CoreMessageDialog.ShowAsync($"{Translator.Translate("MSG_BookingCreated")}", message, "OK");


                            // GoBackAsync here is the override above, so it leaves the page only
                            // when the participant editor is closed; the booking returned by the
                            // server is passed back.
                            await RemoveBackStackAsync();
                            await GoBackAsync(booking, isAnimated: true);
                        }
                    }
                    else
                    {
                        await CoreMessageDialog.ShowAsync($"{Translator.Translate("MSG_BookingUpdated")}", Translator.Translate("MSG_BookingUpdated_Title"), "OK");

                        await RemoveBackStackAsync();
                        await GoBackAsync(booking, isAnimated: true);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoading = IsBusy = false;
            }
        }

        #region Products
        /// <summary>
        /// Hides the product section while loading, then fetches the item's products sorted by
        /// product name ascending. When any exist, the booking's product collection is rebuilt with
        /// one BookingProduct per item, using the booking coefficient, and the section is shown
        /// expanded; otherwise the empty collection from InitializeAsync stays. Errors are handled
        /// here and do not stop setup.
        /// </summary>
        private async Task LoadProducts()
        {
            try
            {
                IsProductListVisible = false;

                var searchParams = $"{nameof(BookingItemProduct.BookingItemID)}{":equals:"}{BookingItem.ID}";
                var iGenericService = ViewModelLocator.Resolve<IGenericService>();
                var bookingItemProducts = await iGenericService.GetItemsLiveAsync_Search<BookingItemProduct>(searchParams, sort_order: ApiSortOrder.ASC, sort_by:nameof(BookingItemProduct.Product_Name));

                BookingItemProducts = new List<BookingItemProduct>(bookingItemProducts);

                if (BookingItemProducts?.Any() ?? false)
                {
                    IsProductListVisible = true;

                    Booking.BookingProducts = new ObservableCollection<BookingProduct>(BookingItemProducts.Select(x => new BookingProduct(x, Booking.BookingPriceCoefficient)));

                    IsProductsExpanded = true;
                }
            }
            catch(Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        private void OnNewProductTapped()
        {
        }
        private void AddBookingProduct(BookingItemProduct bookingItemProduct)
        {
        }
        /// <summary>
        /// Shares the IsBusy guard with saving, tapping a participant and member search, so a
        /// quantity tap during any of them is ignored.
        /// </summary>
        private void ChangeProductQuantity(BookingProduct product, int increment)
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                //return if no product or quantity
                if (increment == -1 && product.Quantity <= 0)
                    return;

                // A decrement at zero returned above, so quantities never drop below zero through
                // these commands. For example, 2 with +1 gives 3; the product total is refreshed,
                // then the booking price.
                product.Quantity += increment;
                product.RefreshTotal();

                CalculateBookingPrice();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Participants
        /// <summary>
        /// Checks run in order: minimum count, maximum count, every participant's information, then
        /// every participant having a price ID. The first failure shows a translated message, with
        /// {0} replaced by the limit for the count checks, and returns false. The dialog call is
        /// not awaited.
        /// </summary>
        private bool ValidateParticipants()
        {
            try
            {
                if (BookingItem.MinimumParticipants != null && Booking.BookingParticipants.Count < BookingItem.MinimumParticipants)
                {
                    CoreMessageDialog.Show(Translator.Translate("MSG_BookingMinimumParticipants").Replace("{0}", BookingItem.MinimumParticipants.Value.ToString()), "", "OK");
                    return false;
                }

                if (BookingItem.MaximumParticipants != null && Booking.BookingParticipants.Count > BookingItem.MaximumParticipants)
                {
                    CoreMessageDialog.Show(Translator.Translate("MSG_BookingMaximumParticipants").Replace("{0}", BookingItem.MaximumParticipants.Value.ToString()), "", "OK");
                    return false;
                }

                if (Booking.BookingParticipants.Where(x => !x.IsValidInformation).Any())
                {
                    CoreMessageDialog.Show(Translator.Translate("MSG_BookingParticipantMissingInformation"), "", "OK");
                    return false;
                }

                if (Booking.BookingParticipants.Where(x => x.BookingItemPriceID == null).Any())
                {
                    CoreMessageDialog.Show(Translator.Translate("MSG_BookingParticipantMissingPrice"), "", "OK");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
        /// <summary>
        /// Product rules apply only when at least one product has a positive quantity. Each
        /// product, including zero-quantity ones, must then pass Validate with the participant
        /// count as the limit, or 0 when there is no participant list; the first failure returns
        /// false.
        /// </summary>
        private bool ValidateProducts()
        {
            try
            {
                if (Booking.BookingProducts != null)
                {
                    if (Booking.BookingProducts.Where(x => x.Quantity > 0).Any())
                    {
                        int maximumQuantity = 0;
                        if (Booking.BookingParticipants != null)
                            maximumQuantity = Booking.BookingParticipants.Count;

                        foreach (var product in Booking.BookingProducts)
                        {
                            if (!product.Validate(maximumQuantity))
                                return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }
        }
        /// <summary>
        /// The editor works on a clone, so the list entry stays unchanged until
        /// OnAcceptParticipant. A participant with no contact name opens the member search straight
        /// away.
        /// </summary>
        private void OnParticipantTapped(BookingParticipant param)
        {
            if (IsBusy)
                return;

            try
            {
                SelectedBookingParticipant = param.Clone();
                IsParticipantDetailVisible = true;

                if (SelectedBookingParticipant.ContactName.EmptyIfNull().Length == 0)
                {
                    SearchConsumerMember();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        private void OnAcceptParticipant()
        {
            try
            {
                IsParticipantDetailVisible = false;

                //if participant is new then add it after accepting
                if (Booking.BookingParticipants.Where(x => x.GUID == SelectedBookingParticipant.GUID).FirstOrDefault() == null)
                {
                    SelectedBookingParticipant.LineNo = Booking.BookingParticipants.Count + 1;
                }
                Booking.BookingParticipants.AddOrReplace(SelectedBookingParticipant);

                CalculateBookingPrice();

                SelectedBookingParticipant = null;
                OnPropertyChanged("CanAddParticipant");

                MessagingCenter.Send(this, "ForceExpanderResize");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        #endregion

        #region Common
        /// <summary>
        /// Adds the product net amounts to the booking part. The booking part is the item price (0
        /// when null) times the coefficient or, for per-participant pricing, the sum of participant
        /// prices instead. A price of 50, a coefficient of 2 and products of 15 give 115; two
        /// participants at 30 each with the same products give 75. Errors are logged and rethrown
        /// to the caller's handler.
        /// </summary>
        private void CalculateBookingPrice()
        {
            try
            {
                decimal productPrice = Booking.BookingProducts.Sum(x => x.NetAmount);
                decimal bookingPrice = BookingItem.Price.GetValueOrDefault(0) * Booking.BookingPriceCoefficient;

                if (BookingItem.IsPricedPerParticipant)
                {
                    bookingPrice = Booking.BookingParticipants.Sum(x => x.Price.GetValueOrDefault(0));
                }

                Booking.Price = productPrice + bookingPrice;
            }
            catch (Exception e)
            {
                ExceptionHandler.LogException(e);
                throw e;
            }

        }
        #endregion

        /// <summary>
        /// Opens the consumer member search page; IsBusy stays set until that navigation task
        /// completes.
        /// </summary>
        private async void SearchConsumerMember()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                await NavigationService.NavigateToAsync<ConsumerMemberSearchViewModel>();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Applies a chosen member to the participant being edited. IsLoading is set first so that
        /// finally clears it on every early return: no selection, no internet, or a member whose ID
        /// already belongs to a participant, which shows a message.
        /// </summary>
        private async void BookingParticipantApplyConsumerMember(ConsumerMember consumerMember)
        {
            try
            {
                IsLoading = true;

                if (SelectedBookingParticipant == null)
                    return;

                if (!Functions.IsInternetAvailable())
                    return;

                //Alert if selected consumer member is already added as participant
                if (Booking.BookingParticipants.Where(x => x.ConsumerID == consumerMember.ID).Any())
                {
                    CoreMessageDialog.Show(Translator.Translate("MSG_BookingParticipantAlreadyAdded"), "", "OK");
                    return;
                }

                //Set default pricing if previous one is null and not a guest consumer
                BookingItemConsumerMemberPrice consumerPrice = DefaultPrice;

                // Members with a positive ID try their own price row; a null member, a
                // non-positive ID or no matching row falls back to DefaultPrice. The price is set
                // and applied, divided when the booking is double and
                // IsDoubleParticipantPriceDivided is set, before the member itself is attached.
                if (consumerMember?.ID > 0)
                    consumerPrice = await LoadPricePerConsumer(consumerMember?.ID);

                if (consumerPrice == null)
                    consumerPrice = DefaultPrice;

                SelectedBookingParticipant.SetBookingItemPrice(consumerPrice, Booking.BookingPriceCoefficient);
                SelectedBookingParticipant.ApplyPrice(Booking.IsDouble && Booking.IsDoubleParticipantPriceDivided, Booking.BookingPriceCoefficient);
                SelectedBookingParticipant.SetConsumerMember(consumerMember);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Runs only after IsSingle or IsDouble is set to true, and returns early unless both
        /// Booking and its participant list exist.
        /// </summary>
        private void HandleSingleDoubleChanged()
        {
            try
            {
                if (Booking == null || Booking.BookingParticipants == null)
                    return;

                if (!Booking.IsDouble)
                {
                    // In single mode, participants are trimmed from the end while the count
                    // exceeds both the minimum and 1, so entries added first, such as the self
                    // participant, stay. A minimum of 1 with 4 participants leaves 1, and a
                    // minimum of 2 leaves 2. A null minimum makes the comparison false and removes
                    // nothing. Prices are then reapplied.
                    while (Booking.BookingParticipants.Count > BookingItem.MinimumParticipants && Booking.BookingParticipants.Count > 1)
                    {
                        Booking.BookingParticipants.RemoveAt(Booking.BookingParticipants.Count - 1);
                    }

                    RefreshParticipantPrices();
                }
                else
                {
                    // In double mode, existing participants are repriced first, then guests are
                    // added up to the maximum; each new guest applies its own price. A null
                    // maximum adds none.
                    RefreshParticipantPrices();

                    while (Booking.BookingParticipants.Count < BookingItem.MaximumParticipants)
                    {
                        AddGuestParticipant();
                    }
                }

                MessagingCenter.Send(this, "ForceExpanderResize");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }

        }
        /// <summary>
        /// Numbers the guest after those whose name starts with "Guest": with Guest1 and Guest2
        /// present, the next is Guest3. Its line number is the list count plus one, and it is
        /// priced from DefaultPrice and the booking's double setting.
        /// </summary>
        private void AddGuestParticipant()
        {
            try
            {
                int guestNumber = Booking.BookingParticipants.Where(x => x.ContactName.StartsWith("Guest")).Count() + 1;

                BookingParticipant participant = new BookingParticipant();
                participant.LineNo = Booking.BookingParticipants.Count + 1;
                participant.ContactName = $"Guest{guestNumber}";
                participant.SetBookingItemPrice(DefaultPrice, Booking.BookingPriceCoefficient);
                participant.ApplyPrice(isDivided: Booking.IsDouble && Booking.IsDoubleParticipantPriceDivided, priceCoefficient: Booking.BookingPriceCoefficient);

                Booking.BookingParticipants.Add(participant);

                MessagingCenter.Send(this, "ForceExpanderResize");
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
        /// <summary>
        /// Reapplies each participant's price with the current double and divided flags and the
        /// coefficient. An error stops the loop at that participant and is handled here.
        /// </summary>
        private void RefreshParticipantPrices()
        {
            try
            {
                foreach (var participant in Booking.BookingParticipants)
                {
                    participant.ApplyPrice(isDivided: Booking.IsDouble && Booking.IsDoubleParticipantPriceDivided, priceCoefficient: Booking.BookingPriceCoefficient);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

    }
}
