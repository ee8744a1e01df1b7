using System.IO;

namespace EvviNo.Hub.SfdAgent.Utils
{
    /// <summary>
    /// Defines a serializable object from an io stream
    /// </summary>
    public interface ISequentialSerializable
    {
        /// <summary>
        /// Deserializes data for this object.
        /// </summary>
        /// <param name="stream">IO Stream with serialized stream data.</param>
        /// <returns>Returns <c>true</c> if the object was deserialized; otherwise <c>false</c>.</returns>
        bool Deserialize(Stream stream);

        /// <summary>
        /// Serializes this object into the IO Stream. 
        /// </summary>
        /// <param name="stream">IO Stream to serialize the object to.</param>
        /// <returns>Returns <c>true</c> if the object was serialized; otherwise <c>false</c>.</returns>
        bool Serialize(Stream stream);
    }
}
