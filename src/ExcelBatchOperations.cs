using System.Collections.Generic;

namespace Pritanex.AI;

/// <summary>
/// Represents a batch of Excel operations that need to be performed
/// </summary>
public class ExcelBatchOperations
{
    /// <summary>
    /// List of operations to execute in order
    /// </summary>
    public List<ExcelOperation> Operations { get; set; } = new();
    
    /// <summary>
    /// Optional description of what these operations accomplish
    /// </summary>
    public string Description { get; set; }
}
