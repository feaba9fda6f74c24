/*
 * Spins a coin about its Y axis at 180 degrees per second and pulls it toward the player when it
 * is within 1.25 units. On contact it reports EVENT_COIN_COLLECT to GameController and removes
 * itself. It also removes itself once it has swung 160 degrees or more from World's right axis.
 */
using UnityEngine;

public class CoinController : MonoBehaviour {
	private GameObject world;
	private GameObject player;

	void Start()
	{
		world = GameObject.Find("World");
		player = GameObject.FindWithTag("Player");
	}
	void	Update()
	{
		if(Vector3.Angle(transform.position - world.transform.position, Vector3.right) >= 160)
		{
			Destroy(gameObject);
		}
		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y + 180 * Time.deltaTime, transform.localRotation.eulerAngles.z);
		if((transform.position - player.transform.position).magnitude <= 1.25f)
		{
			// A lerp factor of 5 × deltaTime closes about 8% of the gap per frame at 60 fps.
			transform.position = Vector3.Lerp(transform.position, player.transform.position, Time.deltaTime * 5);
		}
	}
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag.Equals("Player"))
		{
			GameController.GetInstance().EventOccured(GameController.EVENT_COIN_COLLECT);
			Destroy(gameObject);
		}
	}	
}
