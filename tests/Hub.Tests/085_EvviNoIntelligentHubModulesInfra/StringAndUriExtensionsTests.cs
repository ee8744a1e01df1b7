using System;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using Xunit;

namespace Hub.Tests.InfraContract
{
    public class StringAndUriExtensionsTests
    {
        [Fact]
        public void SplitUrl_KeepsQueryAsAppendableSuffix_AndDropsItWhenAmbiguous()
        {
            var split = "https://host/app/launch?x=1&y=2".SplitUrl();
            Assert.Equal("https://host/app/launch", split.ConfigPath);
            Assert.Equal("&x=1&y=2", split.ConsolidatedUrl);

            Assert.Equal(("https://host/a", string.Empty), "https://host/a".SplitUrl());
            Assert.Equal(("https://host/a", string.Empty), "https://host/a?b=1?c=2".SplitUrl());
        }

        [Theory]
        [InlineData("\"C:\\Program Files\\app.exe\" -x y", "C:\\Program Files\\app.exe", "-x y")]
        [InlineData("app.exe -x  y ", "app.exe", "-x  y")]
        [InlineData("'unterminated -x", "'unterminated -x", "")]
        [InlineData("   ", "", "")]
        public void ExtractFileNameAndArgumentsFromCommand_SplitsOnQuotesOrFirstSpace(string command, string file, string arguments)
        {
            Assert.Equal((file, arguments), command.ExtractFileNameAndArgumentsFromCommand());
        }

        [Fact]
        public void TryParseToDateTime_ReadsUnixSecondsFromAnObjectId()
        {
            // 0x5F5E1000 seconds = 2020-09-13T12:26:40Z; the last six hex digits are a counter, not a time.
            Assert.True("5f5e1000aaaabbbb000000fa".TryParseToDateTime(out var time));
            Assert.Equal(new DateTime(2020, 9, 13, 12, 26, 40, DateTimeKind.Utc), time);

            var fallback = new DateTime(2001, 1, 1);
            Assert.False("12ab".TryParseToDateTime(out time, fallback));
            Assert.Equal(fallback, time);
        }

        [Fact]
        public void UrlAndVersionChecks()
        {
            Assert.Equal("https://host", "host".AppendHttps());
            Assert.Equal("HTTP://host", "HTTP://host".AppendHttps());
            Assert.True("https://h/api{?page,size}".IsValidUrlTemplate());
            Assert.False("https://h/api?page=1".IsValidUrlTemplate());

            Assert.True("23.10.1".TryParseVersion(out var version));
            Assert.True(version.IsValidVersion());
            Assert.False(new Version(0, 0).IsValidVersion());
            Assert.False(" ".TryParseVersion(out _));
        }

        [Fact]
        public void DecodeQueryParameters_ReadsTheFragmentUnlessAskedNotTo()
        {
            var uri = new Uri("ws1://launch?uri=https%3A%2F%2Fh%2Fa&appType=2#&fallback=x");

            var all = uri.DecodeQueryParameters();
            Assert.Equal("https://h/a", all["uri"]);
            Assert.Equal("x", all["fallback"]);

            Assert.False(uri.DecodeQueryParameters(withoutFragment: true).ContainsKey("fallback"));
            Assert.Empty(new Uri("ws1://launch").DecodeQueryParameters());
        }
    }
}
