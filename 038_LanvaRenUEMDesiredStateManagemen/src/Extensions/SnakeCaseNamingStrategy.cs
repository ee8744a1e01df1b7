/*
 * Lower snake_case naming policy. The first character is lowered as is, and every later uppercase
 * character gets an underscore before it, so ResourceUuid → resource_uuid and HTTPStatus →
 * h_t_t_p_status. Null or empty names are returned unchanged.
 */
using System.Text;
using System.Text.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    internal class SnakeCaseNamingStrategy : JsonNamingPolicy

    {
        public override string ConvertName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            var builder = new StringBuilder();
            builder = builder.Append(this.CharTransform(name[0]));

            for (var i = 1; i < name.Length; i++)
            {
                if (char.IsUpper(name[i]))
                {
                    builder = builder.Append('_').Append(this.CharTransform(name[i]));
                }
                else
                {
                    builder = builder.Append(this.CharTransform(name[i]));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Subclasses can override this to change the case of every emitted character without
        /// affecting where underscores go.
        /// </summary>
        protected virtual char CharTransform(char inputChar)
        {
            return char.ToLowerInvariant(inputChar);
        }
    }
}
