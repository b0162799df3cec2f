/*
 * Animates public float fields through reflection. Each record in the shared static list moves its
 * field by a fixed step per frame, and on its last frame it sets the exact target and may call a
 * method named in a script string. Each active TickTween component advances the whole list once in
 * its Update.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

public class TickTween : MonoBehaviour
{
	public static ArrayList arrRuns=new ArrayList();
		
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{	
		TickTween.UpdateTween();
	}
	
	public static void ClearAll()
	{
		arrRuns=new ArrayList();
	}

	public static void AddOneTweenObject(object _obj,string _propName,float _toValue,int _totalFrames,int _EndDoMotionID,int _EndDoStepID,string _CurScript)
	{
		TickTweenObject tweenObj;

		FieldInfo field=_obj.GetType().GetField(_propName);
		if (field==null) 
		{
			return;
		}

		// GetField finds only public fields, and the field must be a float or the unboxing cast
		// throws. Going from 0 to 1 over 20 frames gives a step of 0.05.
		float lastValue=(float)field.GetValue(_obj);

		float onceNum=(_toValue-lastValue)/_totalFrames;
		
		tweenObj=new TickTweenObject(_obj,_propName,_toValue,_totalFrames,onceNum,_EndDoMotionID,_EndDoStepID,_CurScript);
		
		TickTween.arrRuns.Add(tweenObj);
	}
	
	public static TickTweenObject RemoveOneTweenObject(System.Object _obj, string _propName)
	{
		TickTweenObject RemoveObj = null;

		for(int i=0;i<TickTween.arrRuns.Count;i++)
		{
			if(((TickTweenObject)TickTween.arrRuns[i]).obj==_obj
				&& ((TickTweenObject)TickTween.arrRuns[i]).prop==_propName)
			{
				RemoveObj =((TickTweenObject)TickTween.arrRuns[i]);
				TickTween.arrRuns.RemoveAt(i);
				break;
			}
		}
		return RemoveObj;
	}
	
	/// <summary>
	/// Removes only the first record with the given motion id.
	/// </summary>
	public static void RemoveOneNodeScript(int _EndDoMotionID)
	{
		for(int i=0;i<TickTween.arrRuns.Count;i++)
		{
			if(((TickTweenObject)TickTween.arrRuns[i]).EndDoMotionID == _EndDoMotionID)
			{
				TickTween.arrRuns.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// The script is a method name followed by comma-separated arguments, which are passed as
	/// strings to a public method of the tweened object. For example, "Show,a,b" calls Show("a",
	/// "b").
	/// </summary>
	private static void DoMethod(object obj,string script)
	{

		string[] arrMethod=script.Split(',');
		
		MethodInfo method=obj.GetType().GetMethod(arrMethod[0]);
		
		if(arrMethod.Length==1)
		{
			method.Invoke(obj,null);
		}
		else
		{
			string[] arrParam=new string[arrMethod.Length-1];
			for (int i=0;i<arrParam.Length;i++)
			{
				arrParam[i]=arrMethod[i+1];
			}
			method.Invoke(obj,arrParam);
		}
	}

	private static void UpdateTween()
	{
		// Iterating backwards lets RemoveAt drop finished records without skipping the next one.
		for (int i=TickTween.arrRuns.Count-1;i>-1;i--)
		{
			TickTweenObject t=(TickTweenObject)TickTween.arrRuns[i];

			FieldInfo field=t.obj.GetType().GetField(t.prop);	
			float value=(float)field.GetValue(t.obj);

			// With 20 total frames, the first 19 updates add the step and the 20th sets toValue
			// exactly; a total of 0 or 1 sets the target on the first update. The end script runs
			// only when EndDoStepID is at least 0 and CurScript is non-empty.
			if (t.currentFrame>=t.totalFrames-1)
			{
				field.SetValue(t.obj,t.toValue);
				if(t.EndDoStepID > -1 && t.CurScript.Length>0)
				{
					DoMethod(t.obj,t.CurScript);
				}

				TickTween.arrRuns.RemoveAt(i);
			}
			else
			{
				t.currentFrame++;
				field.SetValue(t.obj,value+t.onceNum);
			}
		}
	}
}


public class TickTweenObject
{
	public object obj;
	public string prop;
	public float toValue;
	public int totalFrames;
	public int currentFrame;
	public float onceNum;
	public int EndDoMotionID;
	public int EndDoStepID;
	public string CurScript;
	
	public TickTweenObject(object _obj,string _propName,float _toValue,int _totalFrames,float _onceNum,int _EndDoMotionID,int _EndDoStepID,string _CurScript)
	{
		obj=_obj;
		prop=_propName;
		toValue=_toValue;
		totalFrames=_totalFrames;
		currentFrame=0;
		onceNum=_onceNum;
		EndDoMotionID = _EndDoMotionID;
		EndDoStepID= _EndDoStepID;
		CurScript = _CurScript;
	}
}
