/*
 * Builds a flat quad on its own GameObject and draws it with the "My/Depth Mask" shader at a
 * chosen render queue. Awake adds the mesh filter and renderer and empties the mesh. Start runs
 * after Awake and fills the quad from width and height, scales it and sets the material's queue.
 */
using UnityEngine;

public class HDepthMask : MonoBehaviour
{
	public int renderQueue = 0;
	public float width;
	public float height;

	private Mesh mesh;
	
	public string type;
		
	void Awake ()
	{
		gameObject.AddComponent("MeshFilter");
		MeshRenderer meshRenderer = gameObject.AddComponent("MeshRenderer") as MeshRenderer;
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		mesh = gameObject.GetComponent<MeshFilter> ().mesh;
		mesh.Clear ();
	}
	
	// Use this for initialization
	void Start ()
	{		
		gameObject.name = "MaskObject: " + renderQueue;
		// width and height are half-extents, so the quad spans -width to width; width 2 gives a
		// quad 4 units wide before the scale is applied.
		mesh.vertices = new Vector3[] {
				new Vector3 (-width, -height, 0), 
				new Vector3 (width, -height, 0), 
				new Vector3 (width, height, 0), 
				new Vector3 (-width, height, 0)
			};
		mesh.uv = new Vector2[] {
				new Vector2 (0, 0), 
				new Vector2 (0, 1), 
				new Vector2 (1, 1), 
				new Vector2 (1, 0)
			};
		mesh.triangles = new int[] {
				0, 1, 2, 
				0, 2, 3
			};
		Material mat = new Material(Shader.Find("My/Depth Mask"));
		gameObject.transform.localScale = new Vector3(Settings.s_scale, Settings.s_scale, 0);
		gameObject.renderer.material = mat;
				
		gameObject.renderer.material.renderQueue = renderQueue;
	}
}
