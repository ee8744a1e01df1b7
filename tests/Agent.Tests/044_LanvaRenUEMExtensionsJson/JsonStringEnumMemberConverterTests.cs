using System;
using System.Runtime.Serialization;
using System.Text.Json;
using LanvaRen.UEM.Extensions.Json;
using Xunit;

namespace Agent.Tests.LanvaRenUEMExtensionsJson
{
    public class JsonStringEnumMemberConverterTests
    {
        [Flags]
        public enum Access
        {
            [EnumMember(Value = "read_only")]
            Read = 1,
            Write = 2
        }

        [Fact]
        public void A_flags_value_of_several_members_is_written_and_read_back()
        {
            var options = new JsonSerializerOptions { Converters = { new JsonStringEnumCustomConverterFactory() } };

            Assert.Equal("\"read_only\"", JsonSerializer.Serialize(Access.Read, options));
            var json = JsonSerializer.Serialize(Access.Read | Access.Write, options);
            Assert.Equal(Access.Read | Access.Write, JsonSerializer.Deserialize<Access>(json, options));
        }
    }
}
