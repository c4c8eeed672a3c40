using Aspose.Cells;

namespace Pritanex.AI.Extensions
{
    internal static partial class BaseOperate
	{

	} 
}
