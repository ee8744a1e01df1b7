using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities.Time;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The check of the server's Date header against the device clock (<see cref="DateTimeHandler"/>).
    /// </summary>
    public class DateTimeHandlerTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("not a date")]
        public void AServerDateThatDoesNotParse_IsNoClockMismatch(string serverDate)
        {
            var handler = new DateTimeHandler(null, null, null, NullLogger<DateTimeHandler>.Instance);

            Assert.False(handler.ValidateForbiddenErrorFromDateTime(serverDate));
        }
    }
}
