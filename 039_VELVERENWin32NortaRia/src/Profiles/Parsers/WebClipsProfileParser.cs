/*
 * Maps a web clip payload's Label, URL, Icon and showInDesktop settings onto a WebClipsEntity,
 * logging and rethrowing any failure. GetProfileEntityFromDictionary returns null.
 */
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.Profiles.Parsers
{
    /// <summary>
    /// WebClips Profile Parser.
    /// </summary>
    public class WebClipsProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;
        private readonly ILogger<WebClipsProfileParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebClipsProfileParser"/> class.
        /// </summary>
        /// <param name="parserHelper">Parser Helper.</param>
        /// <param name="logger">Logger.</param>
        public WebClipsProfileParser(IParserHelper parserHelper, ILogger<WebClipsProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            // The entity is created before the try block, but the rethrow in the catch means a
            // partially filled entity is never returned.
            WebClipsEntity webClipsEntity = new ();
            try
            {
                IDictionary<string, string> boundaryInformation = this.parserHelper.GetProfileSettings(characteristic.Payload);
                // An absent key leaves value null, and the matching string property is then set to
                // null without any error.
                boundaryInformation.TryGetValue("Label", out var value);
                webClipsEntity.Name = value;
                boundaryInformation.TryGetValue("URL", out value);
                webClipsEntity.ShortUrl = value;
                boundaryInformation.TryGetValue("Icon", out value);
                webClipsEntity.Icon = value;
                boundaryInformation.TryGetValue("showInDesktop", out value);
                // ShowInDesktop is true only when the value parses as true. "True" gives true,
                // while a missing key, "yes" or "1" gives false without throwing.
                webClipsEntity.ShowInDesktop = bool.TryParse(value, out var showInDesktop) && showInDesktop;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to parse Web Clip profile.");
                throw;
            }

            return webClipsEntity;
        }

        /// <inheritdoc/>
        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            // not required at this time.
            return null;
        }
    }
}
