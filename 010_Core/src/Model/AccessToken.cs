using System;

namespace Core.Model
{
    /// <summary>
    /// Stored token with the time it was last modified.
    /// </summary>
    public class AccessToken
    {
        public int Id { get; set; }

        public string Token { get; set; }

        public DateTime LastModifiedOn { get; set; }
    }
}
