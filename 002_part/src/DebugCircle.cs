using UnityEngine;

/// <summary>
/// Class for debugging purposes circles around objects
/// </summary>
public class DebugCircle
{
	//larger segment raises the amount of calculations per frame it does
	private static Material lineMaterial;
	
	static void CreateLineMaterial() {
	    if (!lineMaterial) {
	        lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
	            "SubShader { Pass {" +
	            "   BindChannels { Bind \"Color\",color }" +
	            "   Blend SrcAlpha OneMinusSrcAlpha" +
	            "   ZWrite Off Cull Off Fog { Mode Off }} } }");
	        lineMaterial.hideFlags = HideFlags.HideAndDontSave;
	        lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
	    }
	}
	
	/// <summary>
	/// Draws with GL immediate mode. It only shows when called from a render callback such as
	/// OnPostRender.
	/// </summary>
	public static void DrawCircle(Transform xf, Color rgba, float r)
	{
	  CreateLineMaterial();
		int segment = 32;
		
		Vector3[] pointA = new Vector3[segment];//the main colour
		Vector3[] pointB = new Vector3[segment];//copy
		
		//initialize the point sets
		float angle = 360f / (segment-1) * Mathf.Deg2Rad;
		float currentAngle = 0;
		for(int i = 0;i<segment;i++)
		{
			// The circle lies in the local XZ plane, raised 0.25 above the pivot and scaled by xf.
			pointA[i] = new Vector3(r * Mathf.Cos(currentAngle), 0.25f, r * Mathf.Sin(currentAngle));
			pointB[i] = pointA[i];
			currentAngle+=angle;
		}
		int numLines = pointA.Length - 1;
 
		GL.PushMatrix();
		GL.MultMatrix(xf.localToWorldMatrix);

		lineMaterial.SetPass(0);
		GL.Begin(GL.LINES);
		GL.Color(rgba);

		for(int i = 0;i<numLines;i++)
	 	{
			GL.Vertex(pointA[i 			]);//first point of the line
			GL.Vertex(pointA[i+1 		]);//second point of the line
 		}
 
		GL.End();
		GL.PopMatrix();
	}
}
