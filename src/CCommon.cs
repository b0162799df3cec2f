/*
 * Turns text from scene and configuration data into Unity colors, matrices and transforms, and
 * builds load paths for local files and web addresses. The hex color helpers share HexToInt for
 * their digit conversion. The matrix parsers read 16 space-separated numbers row-major, and some
 * of them swap the Y and Z rows or negate entries. The Transform extensions then split such a
 * matrix into local rotation, scale and position.
 */
using UnityEngine;

public static class CCommon
{
	/// <summary>
	/// Drops a leading "0x", left-pads with zeros and reads the first six digits as RRGGBB. For
	/// example, "0xFF" becomes "0000FF", which gives red 0, green 0, blue 255/255 = 1 and alpha 1.
	/// </summary>
	public static Color GetHex16Color(string s) 
	{
		if (s.StartsWith("0x")) 
		{
			s = s.Substring(2);
		}
		
		while (s.Length < 6) 
		{
			s = "0" + s;
		}
		
		float r = 1.0f * CCommon.HexToInt(s.Substring(0, 2)) / 255;
		float g = 1.0f * CCommon.HexToInt(s.Substring(2, 2)) / 255;
		float b = 1.0f * CCommon.HexToInt(s.Substring(4, 2)) / 255;
		
		return new Color(r, g, b, 1);
    }
	
	/// <summary>
	/// Pads with zeros to six digits, then with F to eight, so a six-digit value gains a leading
	/// FF. For example, "FF0000" becomes "FFFF0000" and yields {255, 255, 0, 0}. Only the first
	/// eight digits are read.
	/// </summary>
	public static byte[] GetStringColorBytes(string s) 
	{
		while (s.Length < 6) 
		{
			s = "0" + s;
		}
		
		while (s.Length < 8) 
		{
			s = "F" + s;
		}
		
		byte r = (byte)CCommon.HexToInt(s.Substring(0, 2));
		byte g = (byte)CCommon.HexToInt(s.Substring(2, 2));
		byte b = (byte)CCommon.HexToInt(s.Substring(4, 2));
		byte a = (byte)CCommon.HexToInt(s.Substring(6, 2));
		
		return new byte[] { r, g, b, a };
    }
	
	public static Color32 GetString1Color(string colorString)
	{
		string[] colorParts=colorString.Split(" "[0]);
		if (colorParts.Length==3)
		{
			return GetString3Color(colorParts[0],colorParts[1],colorParts[2]);
		}
		return new Color32(0,0,0,1);
		
	}
	
	/// <summary>
	/// Components are 0..1 floats. The Color is converted to Color32 on return, which clamps and
	/// scales by 255, so "1 0 0" gives (255, 0, 0, 255).
	/// </summary>
	public static Color32 GetString3Color(string sr,string sg,string sb)
	{
		float r,b,g;
		r=float.Parse(sr);
		g=float.Parse(sg);
		b=float.Parse(sb);
		return new Color(r,g,b,1f);
		
	}	
	
	/// <summary>
	/// Reads the bytes as ARGB, so "80FF0000" is red 255, green 0, blue 0 at alpha 128. A six-digit
	/// string gets alpha 255 from the padding.
	/// </summary>
	public static Color32 GetStringColor(string s) 
	{
		byte[] cs = CCommon.GetStringColorBytes(s);
		
		return new Color32(cs[1], cs[2], cs[3], cs[0]);
    }
	
	/// <summary>
	/// Unpacks red*65536 + green*256 + blue from a decimal integer, so "16711680" gives r = 255, g
	/// = 0, b = 0. Each channel is divided by 256, so a full channel comes out as 255/256.
	/// </summary>
	public static Color GetStringColorFromInt(string s)
	{
		int nc=int.Parse(s);
		int r=nc/65536;
		int g=(nc%65536)/256;
		int b=nc%256;
		
		return new Color(1f*r/256,1f*g/256,1f*b/256,1.0F);
	}
	
	/// <summary>
	/// Builds the value from the left with k = k*16 + digit, so "1f" upper-cases to "1F" and gives
	/// 1*16 + 15 = 31. An empty string gives 0, and any character outside 0-9 and A-F makes
	/// int.Parse throw.
	/// </summary>
	public static int HexToInt(string s) 
	{
		int i = 0;		
		int j = 0;
		int k = 0;
		
		string h = string.Empty;
		
		s = s.ToUpper();
		
		for (i = 0; i < s.Length; ++i) 
		{
			h = s.Substring(i, 1);
			
			switch (h) 
			{
				case "A":
					j = 10;
					break;
				case "B":
					j = 11;
					break;
				case "C":
					j = 12;
					break;
				case "D":
					j = 13;
					break;
				case "E":
					j = 14;
					break;
				case "F":
					j = 15;
					break;
				default:
					j = int.Parse(h);
					break;
			}
			
			k = k * 16 + j;
		}
		
		return k;
    }
	
	/// <summary>
	/// Negates the X row's Y, Z and translation entries and the X column's Y and Z entries. When
	/// m30 is 0, as in an affine matrix, this equals mirroring the X axis on both sides of the
	/// transform.
	/// </summary>
	public static Matrix4x4 StringArray2Matrix4_YUp(string str)
	{
		// Splitting on single spaces requires at least 16 numbers, separated by exactly one space
		// and written in the current culture's format. Fewer tokens throw
		// IndexOutOfRangeException, and doubled spaces leave empty tokens that float.Parse
		// rejects. The matrix parsers below share this rule.
		string[] arr=str.Split(' ');
		
		return new Matrix4x4
	        {
				m00=float.Parse(arr[0]),
				m01=-float.Parse(arr[1]),
				m02=-float.Parse(arr[2]),
				m03=-float.Parse(arr[3]),
				m10=-float.Parse(arr[4]),
				m11=float.Parse(arr[5]),
				m12=float.Parse(arr[6]),
				m13=float.Parse(arr[7]),
				m20=-float.Parse(arr[8]),
				m21=float.Parse(arr[9]),
				m22=float.Parse(arr[10]),
				m23=float.Parse(arr[11]),
				m30=float.Parse(arr[12]),
				m31=float.Parse(arr[13]),
				m32=float.Parse(arr[14]),
				m33=float.Parse(arr[15]),
		};
		
	}
	
	public static Matrix4x4 StringArray2Matrix4_YUp_2(string str)
	{
		string[] arr=str.Split(' ');
		
		return new Matrix4x4
	        {
				m00=float.Parse(arr[0]),
				m01=float.Parse(arr[1]),
				m02=float.Parse(arr[2]),
				m03=float.Parse(arr[3]),
				m10=float.Parse(arr[4]),
				m11=float.Parse(arr[5]),
				m12=float.Parse(arr[6]),
				m13=float.Parse(arr[7]),
				m20=float.Parse(arr[8]),
				m21=float.Parse(arr[9]),
				m22=float.Parse(arr[10]),
				m23=float.Parse(arr[11]),
				m30=float.Parse(arr[12]),
				m31=float.Parse(arr[13]),
				m32=float.Parse(arr[14]),
				m33=float.Parse(arr[15]),
		};
		
	}	
		
	/// <summary>
	/// Takes row 1 from tokens 8..11 and row 2 from tokens 4..7, which swaps the Y and Z rows. It
	/// also negates column 1 and the translation column in the top three rows.
	/// </summary>
	public static Matrix4x4 StringArray2Matrix4_ZUp_2(string str)
	{
		string[] arr=str.Split(' ');
		
		return new Matrix4x4
	        {
				m00=float.Parse(arr[0]),
				m01=-float.Parse(arr[1]),
				m02=float.Parse(arr[2]),
				m03=-float.Parse(arr[3]),
				m10=float.Parse(arr[8]),
				m11=-float.Parse(arr[9]),
				m12=float.Parse(arr[10]),
				m13=-float.Parse(arr[11]),
				m20=float.Parse(arr[4]),
				m21=-float.Parse(arr[5]),
				m22=float.Parse(arr[6]),
				m23=-float.Parse(arr[7]),
				m30=float.Parse(arr[12]),
				m31=float.Parse(arr[13]),
				m32=float.Parse(arr[14]),
				m33=float.Parse(arr[15]),
		};
		
	}

	
	/// <summary>
	/// Swaps the Y and Z rows like the _2 variant but negates nothing, so it gives the same matrix
	/// as String2Matrix4_ZUp.
	/// </summary>
	public static Matrix4x4 StringArray2Matrix4_ZUp(string str)
	{
		string[] arr=str.Split(' ');
		
		return new Matrix4x4
	        {
				m00=float.Parse(arr[0]),
				m01=float.Parse(arr[1]),
				m02=float.Parse(arr[2]),
				m03=float.Parse(arr[3]),
				m10=float.Parse(arr[8]),
				m11=float.Parse(arr[9]),
				m12=float.Parse(arr[10]),
				m13=float.Parse(arr[11]),
				m20=float.Parse(arr[4]),
				m21=float.Parse(arr[5]),
				m22=float.Parse(arr[6]),
				m23=float.Parse(arr[7]),
				m30=float.Parse(arr[12]),
				m31=float.Parse(arr[13]),
				m32=float.Parse(arr[14]),
				m33=float.Parse(arr[15]),
		};
		
	}
	
	
	public static Matrix4x4 StringArray2Matrix4(string[] arr)
	{
		return new Matrix4x4
	        {
				m00=float.Parse(arr[0]),
				m01=float.Parse(arr[1]),
				m02=float.Parse(arr[2]),
				m03=float.Parse(arr[3]),
				m10=float.Parse(arr[4]),
				m11=float.Parse(arr[5]),
				m12=float.Parse(arr[6]),
				m13=float.Parse(arr[7]),
				m20=float.Parse(arr[8]),
				m21=float.Parse(arr[9]),
				m22=float.Parse(arr[10]),
				m23=float.Parse(arr[11]),
				m30=float.Parse(arr[12]),
				m31=float.Parse(arr[13]),
				m32=float.Parse(arr[14]),
				m33=float.Parse(arr[15]),
		};
		
	}
	
	/// <summary>
	/// Swaps the y and z rows of the 16-value list, tokens 4..7 with 8..11, before the row-major
	/// read.
	/// </summary>
	public static Matrix4x4 String2Matrix4_ZUp(string str)
	{
		string[] transformMatrix=str.Split(" "[0]);

		string se=transformMatrix[11];
		string sd=transformMatrix[10];
		string sc=transformMatrix[9];
		string sb=transformMatrix[8];
		
		transformMatrix[11]=transformMatrix[7];
		transformMatrix[10]=transformMatrix[6];
		transformMatrix[9]=transformMatrix[5];
		transformMatrix[8]=transformMatrix[4];
		
		transformMatrix[7]=se;
		transformMatrix[6]=sd;
		transformMatrix[5]=sc;
		transformMatrix[4]=sb;
		

		return CCommon.StringArray2Matrix4(transformMatrix);
	}
	
	public static Matrix4x4 String2Matrix4(string str)
	{
		string[] transformMatrix=str.Split(" "[0]);
		
	
		return CCommon.StringArray2Matrix4(transformMatrix);
	}
	
	
	/// <summary>
	/// isYUp picks the forward column: either column 2 with column 1 as up, or column 1 with column
	/// 2 as up. Scale comes from row lengths and position from the translation column.
	/// </summary>
	public static void FromMatrix4x4(this Transform transform,Matrix4x4 matrix,bool isYUp)
	{
		transform.localRotation = isYUp? QuaternionFromMatrix2_Y(matrix): QuaternionFromMatrix2_Z(matrix);
		transform.localScale = GetScale(matrix);
		transform.localPosition = GetPosition(matrix);
	}
	
	private static void FromMatrix4x4_ZUp(this Transform transform,Matrix4x4 matrix)
	{
		transform.localRotation = QuaternionFromMatrix2_Z(matrix);
		transform.localScale = GetScale(matrix);
		transform.localPosition = GetPosition(matrix);
	}
	
	private static void FromMatrix4x4_YUp(this Transform transform,Matrix4x4 matrix)
	{
		transform.localRotation = QuaternionFromMatrix2_Y(matrix);
		transform.localScale = GetScale(matrix);
		transform.localPosition = GetPosition(matrix);
	}
	
	/// <summary>
	/// Uses the trace formula qw = sqrt(1 + m00 + m11 + m22)/2, with x, y and z taken from
	/// off-diagonal differences divided by 4qw; the identity gives (0, 0, 0, 1). It requires 1 +
	/// trace &gt; 0, because a half-turn makes qw 0 and the divisions non-finite.
	/// </summary>
	public static Quaternion GetRotation(this Matrix4x4 matrix)
	{
	    var qw = Mathf.Sqrt(1f + matrix.m00 + matrix.m11 + matrix.m22) / 2;  
        var w = 4 * qw;  
        var qx = (matrix.m21 - matrix.m12) / w;  
        var qy = (matrix.m02 - matrix.m20) / w;  
        var qz = (matrix.m10 - matrix.m01) / w;  
        return new Quaternion(qx, qy, qz, qw);  
	}
	
	public static Vector3 GetPosition(this Matrix4x4 matrix)
	{
	    var x = matrix.m03;
	    var y=matrix.m13;
	    var z=matrix.m23;
	    return new Vector3(x, y, z);
	}
	
	public static Vector3 GetScale(this Matrix4x4 m)
    {
        var x = Mathf.Sqrt(m.m00 * m.m00 + m.m01 * m.m01 + m.m02 * m.m02);
        var y = Mathf.Sqrt(m.m10 * m.m10 + m.m11 * m.m11 + m.m12 * m.m12);
        var z = Mathf.Sqrt(m.m20 * m.m20 + m.m21 * m.m21 + m.m22 * m.m22);
        return new Vector3(x, y, z);
    }	
	
	/// <summary>
	/// Magnitudes come from diagonal combinations, with Max(0, ...) keeping rounding error out of
	/// the square roots. Signs come from the matching off-diagonal differences. Mathf.Sign returns
	/// 1 for zero, so a zero difference leaves its component non-negative.
	/// </summary>
	public static Quaternion QuaternionFromMatrix(this Matrix4x4 m) {
	    var q = new Quaternion();
	    q.w = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] + m[1, 1] + m[2, 2])) / 2;
	    q.x = Mathf.Sqrt(Mathf.Max(0, 1 + m[0, 0] - m[1, 1] - m[2, 2])) / 2;
	    q.y = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] + m[1, 1] - m[2, 2])) / 2;
	    q.z = Mathf.Sqrt(Mathf.Max(0, 1 - m[0, 0] - m[1, 1] + m[2, 2])) / 2;
	    q.x *= Mathf.Sign(q.x * (m[2, 1] - m[1, 2]));
	    q.y *= Mathf.Sign(q.y * (m[0, 2] - m[2, 0]));
	    q.z *= Mathf.Sign(q.z * (m[1, 0] - m[0, 1]));
	    return q;
	}
	
	public static Quaternion QuaternionFromMatrix2_Y(this Matrix4x4 m) {
		return Quaternion.LookRotation(m.GetColumn(2),m.GetColumn(1));
	}
	
	
	public static Quaternion QuaternionFromMatrix2_Z(this Matrix4x4 m) {
		return Quaternion.LookRotation(m.GetColumn(1),m.GetColumn(2));
	}
	
	public static string ResolvePath(string filepath,string basepath) {
        string path = string.Empty;
        char[] chars = {'\\', '/'};
        int l = 0;
		bool bFounded = false;
        
        // For web, http or https bases only the file name is joined to the base and no file check
        // is made.
        if (Application.isWebPlayer || basepath.ToLower().StartsWith("http://") || basepath.Contains("http://") || basepath.ToLower().StartsWith("https://") || (SystemConfigInfo.AppVersion ==2 && basepath.ToLower().StartsWith("file://")))
        {
            l = filepath.LastIndexOfAny(chars);
            
            if (l > -1) 
            {
                path = basepath + filepath.Substring(l + 1);
            }
            else 
            {
                path = basepath + filepath;
            }
        }
        else
        {
        	filepath=filepath.Replace("file://",string.Empty);
        	filepath=filepath.Replace("file:\\",string.Empty);
        	basepath=basepath.Replace("file://",string.Empty);
        	basepath=basepath.Replace("file:\\",string.Empty);

        	
            string split;
            string splitOther;   
            char seprator = System.IO.Path.DirectorySeparatorChar;   
            split=seprator.ToString();
            if (split == "\\")
            {
                splitOther = "/";
            }
            else
            {
                splitOther = "\\";
            }
			
			filepath=filepath.Replace(splitOther,split);
			
			if (System.IO.File.Exists(basepath+filepath))
			{
				path=basepath+filepath;
			}
			else if(System.IO.File.Exists(basepath+System.IO.Path.DirectorySeparatorChar+filepath))
			{
				path=basepath+System.IO.Path.DirectorySeparatorChar+filepath;
			}
			else if(System.IO.File.Exists(filepath))
			{
				path=filepath;
			}
			else
			{
				// Tries base prefixes from longest to shortest and, for each, filepath suffixes
				// from the file name outward. For example, with base "/data/models/" (segments "",
				// data, models, "") and file "tex/a.png", i = 3 tries "/data/models/a.png" and
				// then "/data/models/tex/a.png", and i = 2 tries "/data/a.png" and then
				// "/data/tex/a.png". The first existing file wins.
				string[] splitPath = filepath.Split(split.ToCharArray()); 
				string[] splitArr =basepath.Split(split.ToCharArray());
				
				for(int i = splitArr.Length-1;i>=0;i--)
				{
					for(int j = splitPath.Length-1;j>=0;j--)
					{
						if(bFounded!=true)
						{
							System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
							for (int k=0; k < i; k++)
							{
								strbuilder.Append(splitArr[k]).Append(split);
							}
							for (int k = j; k < splitPath.Length; k++) 
							{
								strbuilder.Append(splitPath[k]).Append(split);
							}
							// The suffix loop always appends at least one segment and separator,
							// so there is always a trailing separator to drop.
							strbuilder.Remove(strbuilder.Length - 1, 1);
							if (System.IO.File.Exists(strbuilder.ToString()))
							{
								bFounded=true;
								path=strbuilder.ToString();
								break;
							}
						}
					}
					if(bFounded==true)
					{
						break;
					}
				}
		            		
				if(bFounded==false)
				{
					l = filepath.LastIndexOfAny(chars);
					if (l > -1) 
					{
						path=basepath+filepath.Substring(l + 1);
					}
					else 
					{
						path =basepath + filepath;
					}
				}
			}

            path = "file://" + path;            
        }
        
        return path;
    }
    
    public static string GetBasePath(string objPath)
    {
        string bPathString = string.Empty;
        if (!objPath.ToLower().Contains("http://") && !objPath.ToLower().Contains("https://"))
        {
            bPathString = System.IO.Path.GetDirectoryName(objPath);
            
            if (!objPath.ToLower().Contains(@"file://"))
            {
                objPath = @"file://" + objPath;
            }
            
            bPathString = @"file://" + bPathString + System.IO.Path.DirectorySeparatorChar;
        }
        else
        {
            if (objPath.IndexOf("/") == -1)
            {
                bPathString = string.Empty;
            }
            else
            {
                bPathString = objPath.Substring(0, objPath.LastIndexOf("/") + 1); ;
            }
        }        

        return bPathString;
    }
    
    /// <summary>
    /// Format the path
    /// </summary>
    /// <param name="objPath">Path string</param>
    /// <returns>The path string</returns>
    public static string FormatPath(string objPath)
    {
        if (!objPath.ToLower().Contains(@"http://") && !objPath.ToLower().Contains(@"https://") && !objPath.ToLower().Contains(@"file://"))
        {
            objPath = @"file://" + objPath;
        }
        
        return objPath;
    }
    
    /// <summary>
    /// Concat the string as long string
    /// </summary>
    /// <param name="arr">string array</param>
    /// <param name="splitString">string concat flag</param>
    /// <returns>The long string</returns>
    public static string StringConcat(string[] arr, string splitString)
    {
        // The separator is added only once the result is non-empty. So {"", "a"} with "," gives
        // "a", while {"a", "", "b"} gives "a,,b".
        string strResult = string.Empty;
        for (int i = 0; i < arr.Length; i++)
        {
            strResult = strResult + (strResult.Length > 0 ? splitString : string.Empty) + arr[i];
        }
        
        return strResult;
    }
	
}
