using System;
using System.Globalization;
using System.IO;
using System.Net;
using LanvaRen.UEM.Primitives;
using Newtonsoft.Json;
using Xunit;

namespace Agent.Tests.Primitives
{
    public class PrimitivesTests
    {
        private const string Guid1 = "6f9619ff-8b86-d011-b42d-00c04fc964ff";

        private static UemVersion V(string version) => version;

        [Fact]
        public void Uuid_FromStringEqualsTheSameGuid()
        {
            Uuid fromString = Guid1;
            Uuid fromGuid = Guid.Parse(Guid1);

            Assert.True(fromString == fromGuid);
            Assert.Equal(Guid.Parse(Guid1), (Guid)fromString);
            Assert.True(fromString.In(new EquatableType[] { Uuid.Null, fromGuid }));
            Assert.True(fromString.NotIn(new EquatableType[] { Uuid.Null }));
        }

        [Fact]
        public void Uuid_TryParse_EmptyIsNullAndValid_GarbageIsNullAndInvalid_NullThrows()
        {
            Assert.True(Uuid.TryParse(string.Empty, out var empty));
            Assert.True(empty == Uuid.Null);
            Assert.False(Uuid.TryParse("not-a-guid", out var garbage));
            Assert.True(garbage == Uuid.Null);
            Assert.Equal("argument", Assert.Throws<ArgumentNullException>(() => Uuid.TryParse(null, out _)).ParamName);
        }

        [Fact]
        public void UemVersion_OrdersByNumbersThenMonikerThenMetadata()
        {
            Assert.True(V("1.10.0") > V("1.9.0"));
            Assert.True(V("1.2.3.alpha") < V("1.2.3.beta"));
            Assert.True(V("1.2.3.rc.b1") < V("1.2.3.rc.b2"));
            Assert.True(V("1.2.3") == V("1.2.3.0"));
            Assert.True(V("1.2.3.rc") < V("1.2.3"));
            Assert.True(V("2.5.0").InRange(V("2.0.0"), V("3.0.0")));
            Assert.True(V("3.0.1").NotInRange(V("2.0.0"), V("3.0.0")));
        }

        [Theory]
        [InlineData("1.2.3", "1.2.3.0", "", "", true)]
        [InlineData("1.2.3.4", "1.2.3.4", "", "", true)]
        [InlineData("1.2.3.rc", "1.2.3.0", "rc", "", true)]
        [InlineData("1.2.3.4.rc", "1.2.3.4", "rc", "", true)]
        [InlineData("1.2.3.rc.b7", "1.2.3.0", "rc", "b7", true)]
        [InlineData("1.2.3.4.rc.b7", "1.2.3.4", "rc", "b7", true)]
        [InlineData("1.2", "0.0.0.0", "", "", false)]
        [InlineData("1.2.3.4.5.6.7", "0.0.0.0", "", "", false)]
        [InlineData("1.x.3", "0.0.0.0", "", "", false)]
        public void UemVersion_TryParse_SplitsVersionMonikerAndMetadata(string input, string version, string moniker, string metadata, bool valid)
        {
            Assert.Equal(valid, UemVersion.TryParse(input, out var parsed));
            Assert.True(parsed == new UemVersion(new Version(version), moniker, metadata));
        }

        [Fact]
        public void ComparableType_NullSortsFirst_AndInvertedRangeThrows()
        {
            UemVersion none = null;
            Assert.True(UemVersion.Null > none);
            Assert.True(none < UemVersion.Null);
            Assert.True(none == (UemVersion)null);
            Assert.Throws<InvalidDataException>(() => ((Number)5).InRange((Number)10, (Number)1));
        }

        [Fact]
        public void IpV4_ParsesAndFallsBackToNone()
        {
            IpV4 ip = "192.168.0.1";

            Assert.True(ip == new IpV4(IPAddress.Parse("192.168.0.1")));
            Assert.True(ip.In(new EquatableType[] { (IpV4)"10.0.0.1", (IpV4)"192.168.0.1" }));
            Assert.False(IpV4.TryParse("not an address", out var invalid));
            Assert.True(invalid == IpV4.Null);
            Assert.True(new IpV4("not an address") == IpV4.Null);
        }

        [Fact]
        public void Iso8601_ComparesInstantsAcrossOffsets()
        {
            Iso8601 utc = "2021-03-04T10:00:00Z";

            Assert.True(utc == (Iso8601)"2021-03-04T12:00:00+02:00");
            Assert.True(utc < (Iso8601)"2021-03-04T10:00:01Z");
            Assert.False(Iso8601.TryParse("yesterday-ish", out var invalid));
            Assert.True(invalid == Iso8601.Null);
        }

        [Fact]
        public void UnixEpoch_StringAndSecondsAgree()
        {
            UnixEpoch fromString = "1600000000";

            Assert.True(fromString == (UnixEpoch)1600000000L);
            Assert.True(fromString < (UnixEpoch)1600000001L);
            Assert.False(UnixEpoch.TryParse("soon", out var invalid));
            Assert.True(invalid == UnixEpoch.Null);
            Assert.True((UnixEpoch)"soon" == UnixEpoch.Null);
        }

        [Fact]
        public void Number_ComparesByValue()
        {
            Number fromString = "2.50";

            Assert.True(fromString == 2.5m);
            Assert.True((Number)3 > fromString);
            Assert.Equal(2.5m, (decimal)fromString);
            Assert.False(Number.TryParse("two", out var invalid));
            Assert.True(invalid == Number.Null);
        }

        [Fact]
        public void Number_ReadsTheDotAsDecimalPointUnderACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(2.5m, (decimal)new Number("2.50"));
                Assert.Equal(2.5m, (decimal)(Number)"2.50");
                Assert.Equal(2.5m, (decimal)Number.Parse("2.50"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Text_LikeMatchesPattern_AndGuardsThrow()
        {
            Text text = "v1.2-beta";

            Assert.True(text.Like(new Pattern(@"^v\d+\.\d+")));
            Assert.True(text.NotLike(new Pattern("^release")));
            Assert.False(new Pattern(".*").Match(string.Empty));
            Assert.True(text == (Text)"v1.2-beta");
            Assert.False(text == (Text)"V1.2-BETA");
            Assert.Equal("regex", Assert.Throws<ArgumentException>(() => new Pattern("(")).ParamName);
            Assert.Equal("value", Assert.Throws<ArgumentNullException>(() => new Text(null)).ParamName);
            Assert.Equal("pattern", Assert.Throws<ArgumentNullException>(() => text.NotLike(null)).ParamName);
        }

        [Fact]
        public void LogicalSet_IntersectsAndContains_EmptyInputMatchesNothing()
        {
            var set = new LogicalSet<string> { "a", "b", "c" };

            Assert.True(set.Intersects(new LogicalSet<string> { "c", "x" }));
            Assert.True(set.NotIntersects(new LogicalSet<string> { "x" }));
            Assert.True(set.Contains(new LogicalSet<string> { "a", "b" }));
            Assert.True(set.NotContains(new LogicalSet<string> { "a", "x" }));
            Assert.False(set.Any(new LogicalSet<string>()));
            Assert.False(set.All(new LogicalSet<string>()));
            Assert.False(set.All(null));
        }

        [Fact]
        public void Json_StringTokensBecomePrimitives()
        {
            var versions = JsonConvert.DeserializeObject<UemVersion[]>("[\"1.2.3.rc\", \"2.0.0\"]");
            var ip = JsonConvert.DeserializeObject<IpV4>("\"10.1.2.3\"");
            var uuid = JsonConvert.DeserializeObject<Uuid>("\"" + Guid1 + "\"");

            Assert.True(versions[0] == new UemVersion(new Version(1, 2, 3, 0), "rc", string.Empty));
            Assert.True(versions[1] > versions[0]);
            Assert.True(ip == (IpV4)"10.1.2.3");
            Assert.True(uuid == (Uuid)Guid.Parse(Guid1));
        }
    }
}
