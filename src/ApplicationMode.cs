/// <summary>
/// What the viewer shows. Unknown comes first, so the default value is not Empty and the first
/// ChangeMode(Empty) goes through.
/// </summary>
public enum ApplicationMode
{
	Unknown,
	Empty,
	DAE,
	Pano,
	DAEPrj
}
