using System;
using Xunit;

namespace Vitesse.Tests
{
    public class UpdateCheckTests
    {
        [Fact]
        public void UpdateIsDueOnlyForANewerVersionNotSkippedOrPostponed()
        {
            var current = new Version(2, 3, 10);
            var now = new DateTime(2026, 12, 14);
            var past = now.AddDays(-1);

            // The postponement ended a day ago, so a newer version is offered.
            Assert.True(UpdateCheck.UpdateDue(current, new Version(2, 4, 0), "", past, now));
            // Compared by number: 2.3.9 is older than 2.3.10.
            Assert.False(UpdateCheck.UpdateDue(current, new Version(2, 3, 9), "", past, now));
            Assert.False(UpdateCheck.UpdateDue(current, new Version(2, 3, 10), "", past, now));
            // A skipped version stays quiet, a later one is offered again.
            Assert.False(UpdateCheck.UpdateDue(current, new Version(2, 4, 0), "2.4.0", past, now));
            Assert.True(UpdateCheck.UpdateDue(current, new Version(2, 4, 1), "2.4.0", past, now));
            // Postponed for another week: not due even though newer.
            Assert.False(UpdateCheck.UpdateDue(current, new Version(2, 4, 0), "", now.AddDays(7), now));
        }
    }
}
