using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Sdk.GreenBox.Http.Exceptions;

/// <summary>
/// Exception that is thrown when the base HttpClient is not a HttpClientHandler.
/// </summary>
/// <seealso cref="Exception"/>
[ExcludeFromCodeCoverage]
public class InvalidBaseHandlerException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InvalidBaseHandlerException"/> class. 
    /// </summary>
    /// <remarks>
    ///     Constructor is public to adhere to <see href="https://docs.microsoft.com/en-us/dotnet/standard/exceptions/"/> guidelines.
    /// </remarks>
    [SuppressMessage(category: "Microsoft.Usage", checkId: "CA2237", Justification = "Constructor is public to adhere to design guidelines - see Remarks for link to docs.microsoft.com (https://aka.ms/setest/4678326).")]
    public InvalidBaseHandlerException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InvalidBaseHandlerException"/> class. 
    /// </summary>
    /// <param name="message">The message that describes the error where the request failed.</param>
    /// <remarks>
    ///     Constructor is public to adhere to <see href="https://docs.microsoft.com/en-us/dotnet/standard/exceptions/"/> guidelines.
    /// </remarks>
    [SuppressMessage(category: "Microsoft.Usage", checkId: "CA2237", Justification = "Constructor is public to adhere to design guidelines - see Remarks for link to docs.microsoft.com (https://aka.ms/setest/4678326).")]
    public InvalidBaseHandlerException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="InvalidBaseHandlerException"/> class.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (<see langword="Nothing" /> In Visual Basic) if no inner exception is specified. According to <see href="http://msdn.microsoft.com/en-us/library/ms229025.aspx"/> guidelines, please always use an <see cref="AggregateException"/> instead of null.</param>
    /// <remarks>
    ///     Constructor is public to adhere to <see href="https://docs.microsoft.com/en-us/dotnet/standard/exceptions/"/> guidelines.
    /// </remarks>
    [SuppressMessage(category: "Microsoft.Usage", checkId: "CA2237", Justification = "Constructor is public to adhere to design guidelines - see Remarks for link to docs.microsoft.com (https://aka.ms/setest/4678326).")]
    public InvalidBaseHandlerException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
