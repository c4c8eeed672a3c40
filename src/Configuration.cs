/*
 * Holds one static, settable Model shared process-wide, initially Model.Recommended.
 */
using Pritanex.AI;

namespace Pritanex.AI;

public static class Configuration
{
	public static Model Model { get; set; } = Model.Recommended;
}
