/*
 * Unit-tests the booking price arithmetic in the booking models and in the new-booking popup view
 * model. The tests run on a started headless app so that the view model can be resolved.
 */
using System;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Models;
using Xunit;

namespace Gartevik.Tests.App
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class BookingPriceTests
    {
        public BookingPriceTests()
        {
            // Starts the app host for each test instance, which ViewModelLocator needs in order to
            // resolve view models.
            TestApp.Start();
        }

        [Fact]
        public void ApplyPrice_applies_the_coefficient_and_halves_a_divided_price()
        {
            var participant = new BookingParticipant();

            // Member price times coefficient: 40 × 1.5 = 60.
            participant.SetBookingItemPrice(new BookingItemConsumerMemberPrice { Price = 40m }, 1.5m);
            Assert.Equal(60m, participant.Price);

            // With the divide flag set, the same 40 × 1.5 = 60 is halved to 30.
            participant.ApplyPrice(true, 1.5m);
            Assert.Equal(30m, participant.Price);

            // With no member price the participant is left unpriced, null rather than zero.
            participant.SetBookingItemPrice(null, 1.5m);
            Assert.Null(participant.Price);
        }

        [Fact]
        public void The_booking_price_is_the_products_plus_the_item_price_or_the_participants_prices()
        {
            var item = new BookingItem { Price = 100m };
            var booking = new Booking();
            var product = new BookingProduct(new BookingItemProduct { Product_Price = 4m }, 1.5m);
            booking.BookingProducts.Add(product);
            var viewModel = ViewModelLocator.Resolve<NewBookingPopupViewModel>();
            viewModel.BookingItem = item;
            viewModel.Booking = booking;

            viewModel.CommandIncrementProduct.Execute(product);
            viewModel.CommandIncrementProduct.Execute(product);
            Assert.Equal(12m, product.NetAmount);
            // Two increments give 2 × 4 × 1.5 = 12, plus the item price of 100, for 112.
            Assert.Equal(112m, booking.Price);

            item.IsPricedPerParticipant = true;
            foreach (var price in new[] { 20m, 25m })
            {
                var participant = new BookingParticipant();
                participant.SetBookingItemPrice(new BookingItemConsumerMemberPrice { Price = price }, 1m);
                booking.BookingParticipants.Add(participant);
            }
            // Priced per participant, the participants' 20 + 25 = 45 replaces the item price; one
            // decrement leaves 1 × 6 = 6, so the total is 51.
            viewModel.CommandDecrementProduct.Execute(product);
            Assert.Equal(51m, booking.Price);

            // A product already at zero is not decremented further.
            viewModel.CommandDecrementProduct.Execute(product);
            viewModel.CommandDecrementProduct.Execute(product);
            // Two more decrements leave the quantity at 0, the second having no effect, so only
            // the participants' 45 remains.
            Assert.Equal(0, product.Quantity);
            Assert.Equal(45m, booking.Price);
        }
    }
}
