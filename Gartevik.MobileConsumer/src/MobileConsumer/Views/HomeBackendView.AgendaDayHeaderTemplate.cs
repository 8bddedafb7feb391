/*
 * Builds the data template for agenda day headers: each item shows as one bold, centered label
 * that reads weekday, day and month from the bound item, joined by single spaces.
 */
using Gartevik.MobileConsumer.ViewModels;
using System;
using Gartevik.Core.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    public partial class HomeBackendView : ContentPageBase
    {
        private static DataTemplate CreateAgendaDayHeaderTemplate()
        {
            // DataTemplate calls this factory for each item it creates, so every header gets its
            // own Label and Span instances.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // A dynamic resource lets the font size follow the "MediumSize" resource if it
                // changes at runtime.
                label.SetDynamicResource(Label.FontSizeProperty, "MediumSize");

                var weekDaySpan = new Span();
                // Span bindings resolve against the label's binding context, so an item with
                // WeekDay "Mon", Day "3" and Month "June" shows "Mon 3 June".
                weekDaySpan.SetBinding(Span.TextProperty, "WeekDay");

                var daySpan = new Span();
                daySpan.SetBinding(Span.TextProperty, "Day");

                var monthSpan = new Span();
                monthSpan.SetBinding(Span.TextProperty, "Month");

                var formattedText = new FormattedString();
                formattedText.Spans.Add(weekDaySpan);
                formattedText.Spans.Add(new Span { Text = " " });
                formattedText.Spans.Add(daySpan);
                formattedText.Spans.Add(new Span { Text = " " });
                formattedText.Spans.Add(monthSpan);

                label.FormattedText = formattedText;
                return label;
            });
        }
    }
}
