using System;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Common
{
    /// <summary>
    /// CreatePipeEvent is the routine that is called for on the server side to create and return
    /// a valid named pipe.  The client must track and manage this new pipe after create.
    /// </summary>
    public delegate Task<System.IO.Pipes.NamedPipeServerStream> CreatePipeEvent(string pipeName, IIpcHelperLite ipcHelper);

    /// <summary>
    /// ProcessRequestEvent is the routine that os called with a request using a strong type T.  This is
    /// called for as a result of a SendIpcMessageAsync() call by the client.  
    /// On return, this value is returned in the response.
    /// </summary>
    public delegate Task<T_ResponseType> ProcessRequestEvent<T_RequestType, T_ResponseType>(T_RequestType request, IIpcHelperLite ipcHelperLite);

    /// <summary>
    /// Provides access to a IpcHelperLite class.
    /// </summary>
    public interface IIpcHelperLite
    {
        /// <summary>
        /// SendIpcMessageAsync method sends a strongly typed query to server. T_QueryType is the Strong Type that is sent to the server which received in the ProcessRequestEvent
        /// T_ResponseType is the Strongly Typed Response that is send back to the client from the server.
        /// ProcessRequestEvent() process on the server accepts this request and returns a response
        /// Client does ReadAsync() method on the response stream and returns the response
        /// </summary>
        /// <typeparam name="T_ResponseType">Type of the response of IPC call, expects fully qualified name of the class</typeparam>
        Task<T_ResponseType> SendIpcMessageAsync<T_ResponseType>(string pipeName, object request, CancellationToken cancellation, int connectTimeout = 20000, bool logResponse = true);

        /// <summary>
        /// SendIpcMessage method sends a strongly typed query to server. T_QueryType is the Strong Type that is sent to the server which received in the ProcessRequestEvent
        /// T_ResponseType is the Strongly Typed Response that is send back to the client from the server.
        /// ProcessRequestEvent() process on the server accepts this request and returns a response
        /// Client does ReadAsync() method on the response stream and returns the response
        /// </summary>
        /// <typeparam name="T_ResponseType">Type of the response of IPC call, expects fully qualified name of the class</typeparam>
        T_ResponseType SendIpcMessage<T_ResponseType>(string pipeName, object request, int connectTimeout = 20000, bool logResponse = true);

        ///  <summary>
        /// CheckConnection method checks if connection can be made successfully on a named pipe before sending actual message
        /// </summary>
        /// <param name="pipeName">Into which pipe message is sent</param>
        bool CheckConnection(string pipeName);

        /// <summary>
        /// CheckConnectionAsync method checks if connection can be made successfully on a named pipe before sending actual message
        /// </summary>
        /// <param name="pipeName">Into which pipe message is sent</param>
        Task<bool> CheckConnectionAsync(string pipeName);
    }
}
