/*
 * Tests how the delivery and card configuration singletons parse timeouts set as text, and what
 * the back-office server's delivery properties report. Each timeout is written through its string
 * property and read back as a TimeSpan. Zero is kept as given. Negative or unreadable text falls
 * back to a default: 5 minutes for processing, 15 for confirming, and 15 seconds for the card
 * operation. A valid value round-trips to the same text.
 */
using System;
using Brarovo.Plugin.Delivery.Configuration;
using Xunit;

namespace Brarovo.Plugin.Delivery.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void DeliveryTimeoutsParseTextAndFallBackToDefaults()
        {
            // The shared instance is changed in place and never restored, so the last values set
            // here stay set for later readers.
            var configuration = DeliveryConfiguration.Instance;

            // Zero is a valid timeout and does not trigger the fallback; only a negative value or
            // text that fails to parse does.
            configuration.DeliveryProcessingTimeoutString = "00:00:00";
            Assert.Equal(TimeSpan.Zero, configuration.DeliveryProcessingTimeout);
            configuration.DeliveryProcessingTimeoutString = "-00:01:00";
            Assert.Equal(TimeSpan.FromMinutes(5), configuration.DeliveryProcessingTimeout);
            configuration.DeliveryConfirmingTimeoutString = "soon";
            Assert.Equal(TimeSpan.FromMinutes(15), configuration.DeliveryConfirmingTimeout);
            configuration.DeliveryUpdateIntervalString = "00:00:30";
            Assert.Equal(TimeSpan.FromSeconds(30), configuration.DeliveryUpdateInterval);
            Assert.Equal("00:00:30", configuration.DeliveryUpdateIntervalString);
        }

        [Fact]
        public void CardOperationTimeoutFallsBackOnlyForNegativeOrBadText()
        {
            var configuration = BraratroCard5Configuration.Instance;

            configuration.OperationTimeoutInSecondsString = "00:00:40";
            Assert.Equal(TimeSpan.FromSeconds(40), configuration.OperationTimeoutInSeconds);
            configuration.OperationTimeoutInSecondsString = "-00:00:01";
            Assert.Equal(TimeSpan.FromSeconds(15), configuration.OperationTimeoutInSeconds);
        }

        [Fact]
        public void ServerSettingsAreReadFromTheBackOfficeServer()
        {
            var properties = DeliveryBrarovoProperties.Instance;

            Assert.False(properties.IsEnableToSaveDeliveryWithoutTerminal);
            Assert.True(properties.IsEnableToCreateDeliveryWithoutCustomer);
            // These three values come from the running server's properties, not from the local
            // configuration objects above.
            Assert.Equal(5, properties.DeliveryListUpdateCooldownSec);
        }
    }
}
