using System.Collections.Generic;

namespace Pritanex.AI;

/// <summary>
/// Represents the result of an Excel operation execution
/// </summary>
public class ExcelOperationResult
{
    /// <summary>
    /// Whether the operation was successful
    /// </summary>
    public bool Success { get; set; }
    
    /// <summary>
    /// Message describing the result
    /// </summary>
    public string Message { get; set; }
    
    /// <summary>
    /// Number of operations successfully completed
    /// </summary>
    public int OperationsCompleted { get; set; }
    
    /// <summary>
    /// Any errors that occurred during execution
    /// </summary>
    public List<string> Errors { get; set; } = new();
    
    /// <summary>
    /// Creates a successful result
    /// </summary>
    public static ExcelOperationResult Ok(string message, int count = 1) => new()
    {
        Success = true,
        Message = message,
        OperationsCompleted = count
    };

    /// <summary>
    /// Creates a failed result
    /// </summary>
    public static ExcelOperationResult Fail(string message) => new()
    {
        Success = false,
        Message = message,
        OperationsCompleted = 0
    };
}
