/*
 * Checks the single validation rules on sample values and how ValidatableObject runs its list of
 * rules. Validate runs every rule, not only up to the first failure, and rebuilds Errors from the
 * messages of the failing rules, in the order the rules were added.
 */
using Gartevik.Core.Validations;
using Xunit;

namespace Gartevik.Tests.Core
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class ValidationTests
    {
        [Theory]
        [InlineData("anna@example.com", true)]
        [InlineData("anna.example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsEmailRule_accepts_only_mail_addresses(string value, bool expected)
        {
            Assert.Equal(expected, new IsEmailRule<string>().Check(value));
        }

        [Theory]
        [InlineData("Anna", true)]
        [InlineData("   ", false)]
        [InlineData(null, false)]
        public void IsNotNullOrEmptyRule_fails_blank_text(string value, bool expected)
        {
            // Text made only of whitespace counts as empty.
            Assert.Equal(expected, new IsNotNullOrEmptyRule<string>().Check(value));
        }

        [Theory]
        [InlineData("1234", true)]
        [InlineData("123", false)]
        [InlineData(null, false)]
        public void IsPinMinimumLengthRule_needs_four_characters(string value, bool expected)
        {
            // Four characters is the lower bound; three fails, and null fails too.
            Assert.Equal(expected, new IsPinMinimumLengthRule<string>().Check(value));
        }

        [Fact]
        public void IsEmailRule_fails_a_value_that_is_not_text()
        {
            // A value that is not a string fails instead of being converted to text.
            Assert.False(new IsEmailRule<object>().Check(42));
        }

        [Fact]
        public void ValidatableObject_reports_the_message_of_every_failing_rule()
        {
            var pin = new ValidatableObject<string>();
            pin.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "PIN is required" });
            pin.Validations.Add(new IsPinMinimumLengthRule<string> { ValidationMessage = "PIN is too short" });

            pin.Value = "12";
            Assert.False(pin.Validate());
            // "12" passes the empty check and fails only the length rule.
            Assert.Equal(new[] { "PIN is too short" }, pin.Errors);

            pin.Value = "";
            pin.Validate();
            // Empty text fails both rules, and Errors lists the two messages in the order the
            // rules were added.
            Assert.Equal(new[] { "PIN is required", "PIN is too short" }, pin.Errors);

            pin.Value = "1234";
            Assert.True(pin.Validate());
            Assert.True(pin.IsValid);
            // A passing Validate sets IsValid and clears the errors left by the earlier runs.
            Assert.Empty(pin.Errors);
        }
    }
}
