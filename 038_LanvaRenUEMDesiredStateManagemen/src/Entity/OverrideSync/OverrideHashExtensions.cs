using System;
using System.Buffers.Binary;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync
{
    /// <summary>
    /// Deterministic SHA-256 hash over the override's fields.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <b>Encoding:</b>
    /// </para>
    /// <list type="number">
    ///   <item>For each field, append a 4-byte little-endian length prefix followed by the
    ///   UTF-8 byte representation of the field's textual value.</item>
    ///   <item>Null or unset nullable fields hash as the empty string (length 0, no bytes).</item>
    ///   <item>Fields hashed in this exact order:
    ///     OverrideID, ResourceUUID, ResourceType, ActionType, Target, Source,
    ///     SourceInfo.Identifier, SourceInfo.Name, SourceInfo.Tag,
    ///     Policy.IsRequired, Policy.IsEVM, Policy.RetryCount, Policy.RetryBackoffRate, Policy.TimeOutInSeconds,
    ///     Status, MetaData, OverrideType, Version, CreatedTime, LastModifiedTime.</item>
    /// </list>
    /// <para>
    /// <b>Invariant formatting</b>: every numeric and DateTime field is converted using
    /// <see cref="CultureInfo.InvariantCulture"/> (and DateTime values are converted to ticks) so the
    /// output is byte-identical across machines/locales.
    /// </para>
    /// <para>
    /// The output is a lowercase 64-char hex string (plain, no algorithm prefix).
    /// </para>
    ///</remarks>
    public static class OverrideHashExtensions
    {
        public static string ComputeHash(this Override entity)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));

            using var hash = IncrementalHash.CreateHash(System.Security.Cryptography.HashAlgorithmName.SHA256);

            AppendField(hash, entity.OverrideId.ToString(CultureInfo.InvariantCulture));
            AppendField(hash, entity.ResourceUuid.ToString());
            AppendField(hash, entity.ResourceType.ToString());
            AppendField(hash, entity.ActionType);
            AppendField(hash, entity.Target);
            AppendField(hash, entity.Source);
            AppendField(hash, entity.SourceInfo?.Identifier);
            AppendField(hash, entity.SourceInfo?.Name);
            AppendField(hash, entity.SourceInfo?.Tag);
            AppendField(hash, entity.Policy?.IsRequired.ToString());
            AppendField(hash, entity.Policy?.IsEVM.ToString());
            AppendField(hash, entity.Policy?.RetryCount.ToString(CultureInfo.InvariantCulture));
            AppendField(hash, entity.Policy?.RetryBackoffRate.ToString(CultureInfo.InvariantCulture));
            AppendField(hash, entity.Policy?.TimeOutInSeconds.ToString(CultureInfo.InvariantCulture));
            AppendField(hash, entity.Status?.ToString());
            AppendField(hash, entity.MetaData);
            AppendField(hash, entity.OverrideType.ToString());
            AppendField(hash, entity.Version);
            AppendField(hash, entity.CreatedTime?.Ticks.ToString(CultureInfo.InvariantCulture));
            AppendField(hash, entity.LastModifiedTime?.Ticks.ToString(CultureInfo.InvariantCulture));

            var bytes = hash.GetHashAndReset();
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (var b in bytes)
            {
                sb.Append(b.ToString("x2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        private static void AppendField(IncrementalHash hash, string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            var lenBuf = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(lenBuf, bytes.Length);
            hash.AppendData(lenBuf);
            hash.AppendData(bytes);
        }
    }
}
