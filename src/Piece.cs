/*
 * A pooled pickup that, when a living cat touches it, gives that cat 0.1 score and ultimate charge
 * and then returns to the pool. It also despawns once it is older than 10 seconds and off screen.
 * Outside the GameManager play bounds it loses its velocity.
 */
using UnityEngine;

public class Piece : MonoBehaviour
{

	float timer = 0;
	SpriteRenderer sprt;
	Cat collidedCat;
	Rigidbody rgbd;



	void Awake ()
	{
		sprt = GetComponent<SpriteRenderer> ();
        rgbd = GetComponent<Rigidbody>();
    }

	void Update ()
	{
		timer += Time.deltaTime;
		// isVisible is false only when no camera renders the sprite, so a piece older than 10 s
		// vanishes on the first frame it is off screen.
		if ((timer > 10.0f) && !sprt.isVisible) {
			timer = 0;
			PoolManager.Instance.Despawn (gameObject);
		}

		if (isHitBorder())
        {
            rgbd.velocity = Vector2.zero;
        }
		
	}

	bool isHitBorder()
    {
		if (gameObject.transform.position.x < GameManager.Instance.min_x_position)
		{
			return true;
		}
		else if (gameObject.transform.position.x > GameManager.Instance.max_x_position)
        {
			return true;
		}
		else if (gameObject.transform.position.y < GameManager.Instance.min_y_position)
		{
			return true;
		}
		else if (gameObject.transform.position.y > GameManager.Instance.max_y_position)
		{
			return true;
		}
		return false;
	}
	
	public void OnTriggerEnter (Collider other)
	{
        if (other.CompareTag("Cat"))
        {
            collidedCat = other.transform.parent.GetComponent<Cat>();

			if (!collidedCat.isDead)
			{
                timer = 0;
                collidedCat.gainScore(0.1f);
                collidedCat.GainUltimateValue();
                collidedCat = null;
                PoolManager.Instance.Despawn(gameObject);
            }
        } 
			
	
	}
}
