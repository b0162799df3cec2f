public enum eLayer
{
	Layer_GUI
}
