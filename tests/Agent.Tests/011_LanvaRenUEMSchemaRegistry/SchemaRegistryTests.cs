using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.SchemaRegistry.Avro;
using LanvaRen.UEM.SchemaRegistry.DependencyInjection;
using LanvaRen.UEM.SchemaRegistry.V1.EventNs;
using LanvaRen.UEM.SchemaRegistry.V1.RpsNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.SchemaRegistry
{
    public class SchemaRegistryTests
    {
        private static readonly ISchemaResolver Resolver = new ServiceCollection()
            .AddSchemaRegistryDependencies()
            .BuildServiceProvider()
            .GetRequiredService<ISchemaResolver>();

        private static DeviceDelete NewDeviceDelete() => new DeviceDelete
        {
            TenantUuid = Guid.NewGuid(),
            ChannelUuid = Guid.NewGuid(),
            DeviceUuid = Guid.NewGuid(),
            SequenceNumber = 7
        };

        [Fact]
        public void Registry_resolves_the_schema_of_an_event_type()
        {
            var schema = Resolver.ResolveSchema(typeof(DeviceDelete).GetSchemaUri().ToString());

            Assert.Equal("uem.device_delete", schema.Fullname);
            Assert.Equal(new[] { "tenant_uuid", "channel_uuid", "device_uuid", "sequence_number", "customer_uuid" }, schema.Fields.Select(f => f.Name));
        }

        [Fact]
        public void Serialized_event_passes_its_registry_schema_and_reads_back_equal()
        {
            var deviceDelete = NewDeviceDelete();
            var json = JsonConvert.SerializeObject(deviceDelete);

            Assert.True(Resolver.ResolveSchema("avro://uem/device_delete").IsJSonValid(JObject.Parse(json)));
            Assert.Equal(deviceDelete, JsonConvert.DeserializeObject<DeviceDelete>(json));
        }

        [Fact]
        public void Events_holding_a_list_or_a_map_read_back_equal()
        {
            var update = new SmartGroupUpdate
            {
                TenantUuid = Guid.NewGuid(),
                SmartGroupUuid = Guid.NewGuid(),
                Changes = new List<AttributeChange> { new AttributeChange { AttributeReference = "name", Value = new byte[] { 1 } } },
                SequenceNumber = 3
            };
            var action = new AdminAction { ActionType = "lock", Payload = new Dictionary<string, string> { ["a"] = "1", ["b"] = "2" } };

            Assert.Equal(update, JsonConvert.DeserializeObject<SmartGroupUpdate>(JsonConvert.SerializeObject(update)));
            Assert.Equal(action, JsonConvert.DeserializeObject<AdminAction>(JsonConvert.SerializeObject(action)));
        }

        [Fact]
        public void Validator_rejects_an_invalid_event_with_its_error_map()
        {
            var deviceDelete = NewDeviceDelete();
            deviceDelete.TenantUuid = Guid.Empty;

            Assert.False(deviceDelete.IsValid(out var errors));
            Assert.Equal(new[] { "tenant_uuid" }, errors.Keys);
            Assert.Equal("Should not be empty 'GUID' value.", errors["tenant_uuid"]);
            Assert.Equal(errors, Assert.Throws<ValidationException>(() => deviceDelete.ValidateAndThrow()).Errors);

            deviceDelete.TenantUuid = Guid.NewGuid();
            Assert.True(deviceDelete.IsValid(out _));
        }

        [Fact]
        public void Errors_of_a_nested_entity_are_reported_under_its_field()
        {
            var device = new Device { TenantUuid = Guid.NewGuid() };
            var deviceCreate = new DeviceCreate { Device = device, SequenceNumber = 1 };
            device.TenantUuid = Guid.Empty;

            Assert.False(deviceCreate.IsValid(out var errors));
            var nested = Assert.IsAssignableFrom<IImmutableDictionary<string, object>>(errors["device"]);
            Assert.Equal("Should not be empty 'GUID' value.", nested["tenant_uuid"]);
        }

        [Fact]
        public void Schema_check_needs_non_nullable_fields_and_well_formed_logical_values()
        {
            var schema = Resolver.ResolveSchema("avro://uem/device_delete");
            var json = JObject.Parse(JsonConvert.SerializeObject(NewDeviceDelete()));

            json.Remove("customer_uuid");
            Assert.True(schema.IsJSonValid(json));

            json["tenant_uuid"] = "not-a-uuid";
            Assert.False(schema.IsJSonValid(json));

            json.Remove("tenant_uuid");
            Assert.False(schema.IsJSonValid(json));
        }

        [Fact]
        public void Attribute_paths_resolve_through_nested_records()
        {
            var field = Resolver.ResolveAttribute("uem.device_create.device.tenant_uuid");

            Assert.Equal("tenant_uuid", field.Name);
            Assert.Equal("UUID", field.GetUemLogicalType());
        }

        [Theory]
        [InlineData("avro://uem/no_such_schema", ErrorCodes.SchemaNotFound)]
        [InlineData("avro://uem/supported_event_protocol_payload_format", ErrorCodes.SchemaResolutionError)]
        [InlineData("not a uri", ErrorCodes.SchemaResolutionError)]
        public void Unresolvable_schema_uris_fail_with_their_error_code(string uri, ErrorCodes expected)
        {
            Assert.Equal(expected, Assert.Throws<SchemaRegistryException>(() => Resolver.ResolveSchema(uri)).ErrorCode);
        }
    }
}
