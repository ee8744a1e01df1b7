using System;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

using static System.FormattableString;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
  /// <summary>
  /// Holds initialization settings for the host interface
  /// </summary>
  public class HostSettings
  {
    /// <summary>
    /// The bytes are copied on every set and get, so callers never share this array with the
    /// settings object.
    /// </summary>
    private byte[] _caCertPlusKey;

    /// <summary>
    /// Gets or sets the names of the protocols to support.  By default, IpcProtocol.NamedPipes is used by the static HostManager
    /// </summary>
    public List<IHostProtocol> Protocols { get; set; }

    /// <summary>
    /// Gets or sets a flag indicating if the host interface should add an interceptor to log
    /// all sent and received messages
    /// </summary>
    public bool MessageTracing { get; set; }

    /// <summary>
    /// Gets or sets the CacheManagerSettings used by the static HostManager instance
    /// </summary>
    public CacheManagerSettings CacheSettings { get; set; }

    /// <summary>
    /// Gets or sets the default file path for challenge phrases for admin users
    /// </summary>
    public string AdminChallengeFolder { get; set; }

    /// <summary>
    /// Gets or sets the CA certificate issued by the implementing product, which contains the PEM formatted CA
    /// certificate concatenated with the PEM formatted private key
    /// </summary>
    public byte[] CaCertPlusKey
    {
      // Each read hands back a new copy, so changing the returned array leaves the stored key
      // material as it was.
      get => (byte[])this._caCertPlusKey?.Clone();
      set
      {
        // Null clears the stored bytes and must be handled first, because calling Clone on null
        // would throw.
        if (null == value)
        {
          this._caCertPlusKey = null;
          return;
        }
        this._caCertPlusKey = (byte[])value.Clone();
      }
    }

    /// <summary>
    /// Gets a flag indicating if the CA certificate plus private key bytes are set
    /// </summary>
    public bool CaCertPlusKeyExists => !this._caCertPlusKey.IsNullOrEmpty();

    /// <summary>
    /// Gets or sets the implementing clients to restrict to authenticated sessions
    /// </summary>
    public Dictionary<string, ClientSecurity> Clients { get; set; }

    /// <summary>
    /// Generates a unique per-run secret so connected clients can use client.exec proc.cef
    /// </summary>
    /// <param name="expireSeconds">Expiration time in seconds to keep the secret usable</param>
    /// <returns>A secret to use with client.exec</returns>
    public static String GenerateSingleUseClientSecret(long expireSeconds = 5)
    {
      // The secret is a new GUID, an underscore and the expiry as Unix seconds; with the default 5
      // and a current time of 1000 seconds it ends in "_1005". Invariant keeps the number free of
      // culture formatting.
      return Invariant($"{Guid.NewGuid()}_{DateTimeOffset.Now.AddSeconds(expireSeconds).ToUnixTimeSeconds()}");
    }
  }
}
