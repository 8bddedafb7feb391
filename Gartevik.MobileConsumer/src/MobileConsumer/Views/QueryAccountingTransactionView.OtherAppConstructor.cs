/*
 * Builds a page bound to a QueryDocumentaryConsultantViewModel, and each time the page appears it
 * loads rules through the view model and then sets IsVisible to false.
 */
using System;
using System.Threading.Tasks;
using CentralOferta.Domain.ViewModels.Transaction.Query;
using Gartevik.Core.Base.ViewModels;
using Acr.UserDialogs;
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    /// <summary>
    /// QueryAccountingTransactionView
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueryAccountingTransactionView : ContentPageBase
    {
        #region CONSTRUCTORS

        /// <summary>
        /// QueryAccountingTransactionView
        /// </summary>
        public QueryAccountingTransactionView()
        {
            // The view model exists before the XAML loads and then becomes the binding context.
            viewModel = new QueryDocumentaryConsultantViewModel();
            InitializeComponent();
            BindingContext = viewModel;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// OnAppearing
        /// </summary>
        protected async override void OnAppearing()
        {
            // Rule loading completes before the base OnAppearing runs.
            await TaskHelper(true);
            base.OnAppearing();
        }

        /// <summary>
        /// TaskHelper
        /// </summary>
        private async Task TaskHelper(bool? isVisible)
        {
            viewModel = BindingContext as QueryDocumentaryConsultantViewModel;
            // GetRulesCommand runs twice in sequence, first with its default argument and then
            // with true.
            await viewModel.GetRulesCommand();
            await viewModel.GetRulesCommand(true);
            // The flag is inverted: true gives false, while false or null gives true, so the call
            // from OnAppearing hides it.
            viewModel.IsVisible = isVisible == true ? false : true;
        }

        #endregion
    }
}
