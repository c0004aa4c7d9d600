/*
 * Routes each random value through one switch. In a Skillz game every call goes to Skillz.Random;
 * otherwise it goes to UnityEngine.Random. Callers use the same static members either way. The
 * switch is read again on every call, so a change to IsSkillzGame takes effect on the next value.
 */
using UnityEngine;

public class RandomManager
{
	static bool IsSkillz
	{
		get
		{
			return SkillzDelegate.IsSkillzGame;
		}
	}
	
	public static float value
	{
	    get
		{

			if( IsSkillz )
				return Skillz.Random.Value();
			else
				return UnityEngine.Random.value;
		}
	}
	
	public static Vector3 insideUnitSphere
	{
	    get{
			if( IsSkillz )
	      		return Skillz.Random.InsideUnitSphere();
			else
				return UnityEngine.Random.insideUnitSphere;
		}
	}
	
	public static Vector2 insideUnitCircle
	{
	    get {
			if( IsSkillz )
		          return Skillz.Random.InsideUnitCircle();
			else
				return UnityEngine.Random.insideUnitCircle;
		}
	}
	
	public static Vector3 onUnitSphere
	{
	    get{
			if( IsSkillz )
	      		return Skillz.Random.OnUnitSphere();
			else
				return UnityEngine.Random.onUnitSphere;
		}
	}
	
	public static Quaternion rotation
	{
	    get{
			if( IsSkillz )
		    	return Skillz.Random.Rotation();
			else
				return UnityEngine.Random.rotation;
		}
	}
	
	public static Quaternion rotationUniform
	{
	    get { 
			if( IsSkillz )
				return Skillz.Random.RotationUniform();
			else
				return UnityEngine.Random.rotationUniform;
		}
	}
	
	public static float Range(float min, float max)
	{
		if( IsSkillz )
			return Skillz.Random.Range(min, max);
		else
			return UnityEngine.Random.Range(min, max);
	}
	
	/// <summary>
	/// On the UnityEngine.Random path, integer Range excludes max, so Range(0, 3) gives 0, 1 or 2.
	/// </summary>
	public static  int Range(int min, int max)
	{
		if( IsSkillz )
			return Skillz.Random.Range(min, max);
		else
			return UnityEngine.Random.Range(min, max);
	}
}
