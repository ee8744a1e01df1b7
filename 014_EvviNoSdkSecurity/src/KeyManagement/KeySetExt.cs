/*
 * Extends KeySet with JSON and UTF-8 byte serialization, so a key and IV pair can be kept as text
 * or bytes. Key and IV are hidden from JSON, and the JSON constructor and FromByteArray copy back
 * only KeyAsString and IvAsString. The byte form is the UTF-8 encoding of that same JSON, so
 * ToByteArray and FromByteArray round-trip through it.
 */
using Newtonsoft.Json;
using System.Text;

namespace EvviNo.Sdk.Security.KeyManagement;

internal class KeySetExt : KeySet, IKeySet
{

    #region Constructor

    public KeySetExt() : base() { }

    public KeySetExt(byte[] key, byte[] iv) : base()
    {
        Key = key;
        IV = iv;
    }

    public KeySetExt(IKeySet keySet) : base()
    {
        Key = keySet.Key;
        IV = keySet.IV;
    }

    public KeySetExt(string json) : base()
    {
        var keySet = JsonConvert.DeserializeObject<KeySetExt>(json);
        IvAsString = keySet.IvAsString;
        KeyAsString = keySet.KeyAsString;
    }

    public KeySetExt(byte[] data) => FromByteArray(data);

    #endregion

    #region Properties

    [JsonIgnore]
    public new byte[] IV { get => base.IV; set => base.IV = value; }
    [JsonIgnore]
    public new byte[] Key { get => base.Key; set => base.Key = value; }

    #endregion

    #region Public Methods
    /// <summary>
    /// This hides rather than overrides object.ToString, so a call made through a KeySet or object
    /// reference does not return this JSON.
    /// </summary>
    public new string ToString() => JsonConvert.SerializeObject(this);
    #endregion

    #region KeySetExt Interface Implementation

    public void FromByteArray(byte[] value)
    {
        string json = Encoding.UTF8.GetString(value);
        var result = JsonConvert.DeserializeObject<KeySet>(json);
        KeyAsString = result.KeyAsString;
        IvAsString = result.IvAsString;
    }

    public byte[] ToByteArray()
    {
        string json = ToString();
        return Encoding.UTF8.GetBytes(json);
    }

    #endregion
}
