/*
 * Keeps a flag at a fixed offset beside a tracked Human each frame. It removes the flag once it
 * has swung far round the World object, and pushes the cloth mesh back to refresh its shape.
 */
using UnityEngine;

public class FlagController : MonoBehaviour {
	public GameObject Human;
	
	private GameObject world, cloth;
	private Vector3[] originalVerts;
	
	// Use this for initialization
	void Start () {
		world = GameObject.Find("World");
		cloth = gameObject;
		originalVerts = cloth.GetComponent<InteractiveCloth>().mesh.vertices;
	}
	
	// Update is called once per frame
	void Update () {
		// Destroys the flag when its direction from World's centre is 160 degrees or more from +x.
		if (Vector3.Angle(transform.position - world.transform.position, Vector3.right) >= 160)
			Destroy(gameObject);
		
		if (null != Human) {
			Vector3 flagPosition = new Vector3(Human.transform.position.x + 1.0f, Human.transform.position.y + 1.25f, Human.transform.position.z);
			transform.position = flagPosition;
			// The vertices are written back and the mesh is set to null and then reassigned, so
			// the cloth picks up the recalculated normals and bounds.
			Mesh m = cloth.GetComponent<InteractiveCloth>().mesh;              
			Vector3[] verts = m.vertices;
			m.vertices = verts;
			m.RecalculateNormals();
			m.RecalculateBounds();
			cloth.GetComponent<InteractiveCloth>().mesh = null;
			cloth.GetComponent<InteractiveCloth>().mesh = m;		
		}
	}
}
