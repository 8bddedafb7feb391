/*
 * Drives the numeric entry the way a user does (focus, type, leave) and collects the alerts it
 * raises through the page alert signal. On leaving the field, a value under MinValue or over a
 * checked MaxValue is reset with a message naming the limit. Extra decimals are rounded to
 * DecimalPlaces and reported.
 */
using System.Collections.Generic;
using Gartevik.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Gartevik.Tests.Controls
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class CustomNumericEntryTests
    {
        /// <summary>
        /// Types the text and leaves the entry, as the user does; returns the alerts shown.
        /// </summary>
        private static List<string> TypeAndLeave(CustomNumericEntry entry, string text)
        {
            var messages = new List<string>();
            // A fresh object is the subscription key, so the finally block removes only this
            // subscription and leaves other subscribers to the alert signal in place.
            var subscriber = new object();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
            {
                messages.Add(alert.Message);
                // Answering each alert completes it, so any code that awaits the alert can go on.
                alert.SetResult(false);
            });
            try
            {
                var controller = (IElementController)entry;
                // IsFocused is read-only, so it is set through its property key the way a renderer
                // sets it; setting it back to false afterwards is the step that leaves the field.
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                entry.Text = text;
                controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName);
            }
            return messages;
        }

        [Fact]
        public void A_value_below_the_minimum_is_reset_to_zero_with_the_minimum_in_the_message()
        {
            var entry = new CustomNumericEntry { MinValue = 5 };

            var messages = TypeAndLeave(entry, "3");

            Assert.Equal(new[] { "Minimum value is 5" }, messages);
            // After a reset the text shows "0" while Value is null.
            Assert.Equal("0", entry.Text);
            Assert.Null(entry.Value);
        }

        [Fact]
        public void A_value_above_the_checked_maximum_is_reset_with_the_maximum_in_the_message()
        {
            var entry = new CustomNumericEntry { MaxValue = 100, CheckMaxValue = true, DecimalPlaces = 2 };

            var messages = TypeAndLeave(entry, "150");

            // With DecimalPlaces 2, both the limit in the message and the reset text are formatted
            // with two decimals: 100.00 and 0.00.
            Assert.Equal(new[] { "Maximum value is 100.00" }, messages);
            Assert.Equal("0.00", entry.Text);
        }

        [Fact]
        public void Extra_decimals_are_rounded_to_DecimalPlaces_and_reported()
        {
            var entry = new CustomNumericEntry { DecimalPlaces = 2 };
            decimal? changed = null;
            entry.OnValueChanged += (sender, value) => changed = value;

            var messages = TypeAndLeave(entry, "12.345");

            // At two places 12.345 rounds to 12.35, and OnValueChanged receives the rounded value,
            // not the typed one.
            Assert.Equal(12.35m, entry.Value);
            Assert.Equal("12.35", entry.Text);
            Assert.Equal(12.35m, changed);
            Assert.Equal(new[] { "Value has been rounded it to 2 decimal places." }, messages);
        }

        [Fact]
        public void A_value_within_the_limits_is_kept_without_a_message()
        {
            var entry = new CustomNumericEntry { MinValue = 5, MaxValue = 100, CheckMaxValue = true };

            var messages = TypeAndLeave(entry, "42");

            Assert.Empty(messages);
            Assert.Equal(42m, entry.Value);
        }
    }
}
