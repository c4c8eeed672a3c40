namespace Pritanex.AI;

/// <summary>
/// The models a request may ask for; the name of the member, lowercased, is sent as "model".
/// </summary>
public enum Model
{
	Recommended
}
