/// <summary>
/// Node kinds, numbered as NodeInfo.GetTypeFromString and XMLToInfo read them.
/// </summary>
public enum NodeType
{
	Stage3D = 0,
	Text = 1,
	Image = 2,
	ButtonText = 3,
	ButtonImage = 4,
	CubeImage = 5,
	List = 6,
	Map = 7,
	Sprite = 8,
	DaeFile = 9,
	MeshObject = 10,
	Stage2D = 11,
	MeshPicType = 12,
	None = 15
}
