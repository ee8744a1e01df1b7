/*
 * Profile group entry with an id, name, type, a profile id and its payload.
 */
using System;

namespace Core.Model
{
    public class LatestProfileGroupModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string ProfileId { get; set; }

        public string Payload { get; set; }
    }
}
