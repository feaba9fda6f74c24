/*
 * Runs a spinning fuel pickup. Each frame it turns 50 degrees per second about its local Y axis.
 * While the game is playing, it slides toward the player once within 1.25 units. It is removed
 * when it drifts to the far side of the world, or when the player touches it, and a touch reports
 * a fuel pick to GameController.
 */
using UnityEngine;

public class GerrycanController : MonoBehaviour {

    private GameObject world;
    private GameObject player;

    // Use this for initialization
    void Start () {
        world = GameObject.Find("World");
        player = GameObject.FindWithTag ("Player");
    }
	
	// Update is called once per frame
	void Update () {
        // The angle between the offset from the world centre and +X reaches 160 degrees only when
        // the can sits almost directly opposite the +X side of the world.
        if (Vector3.Angle(transform.position - world.transform.position, Vector3.right) >= 160 ) {
            Destroy (gameObject);
        }
        transform.localRotation = Quaternion.Euler (
            transform.localRotation.eulerAngles.x,
            transform.localRotation.eulerAngles.y + 50*Time.deltaTime,
            transform.localRotation.eulerAngles.z);
        if (GameController.GetInstance().GetGameState() == GameController.GAME_STATE_PLAYING) {
            if ((transform.position - player.transform.position).magnitude <= 1.25f) {
                // Lerp by deltaTime*5 closes about 8% of the remaining gap per frame at 60 fps, so
                // the can eases in rather than snapping.
                transform.position = Vector3.Lerp(transform.position, player.transform.position, Time.deltaTime * 5);
            }
        }
	}

    void OnTriggerEnter (Collider other) {
        if (other.gameObject.tag.Equals ("Player")) {
            GameController.GetInstance ().EventOccured (GameController.EVENT_FUEL_PICK);
            Destroy (gameObject);
        }
    }
}
