/*
 * Describes one queued download: its source address, content flags, and a completion flag the
 * batch sets.
 */
using UnityEngine;

public class IDAndSrc{
	public NodeInfo	node;
    public bool		LoadImage;
    public bool		IsText;
    public string  RootID = string.Empty;
    public string  src = string.Empty;    //图片地址
    public bool    IsImage = true;
	public IDAndSrc()
	{

	}
}
