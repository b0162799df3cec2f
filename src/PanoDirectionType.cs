/// <summary>
/// Faces of the pano cube, in the order of its renderer's materials.
/// </summary>
public enum PanoDirectionType
{
	Back = 0,
	Bottom = 1,
	Right = 2,
	Left = 3,
	Top = 4,
	Front = 5
}
