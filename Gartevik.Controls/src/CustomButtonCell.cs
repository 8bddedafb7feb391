using System;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Controls
{
    /// <summary>
    /// A table cell that shows Text and runs CommandTapped when tapped. The bindable properties
    /// and the tap handling are CustomButtonCell_Old's; this adds the view that shows the text.
    /// </summary>
    public class CustomButtonCell : CustomButtonCell_Old
    {
        public CustomButtonCell()
        {
            try
            {
                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15, 10)
                };
                label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
                View = label;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }
    }
}
