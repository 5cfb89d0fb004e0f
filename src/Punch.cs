/*
 * A punch hitbox five levels below its Cat that damages other cats the way the ground attack does,
 * passing 2 instead of 1 during the double-punch ultimate. When two punches meet, it pushes the
 * other cat away. Its hit list is cleared only by ResetList, so callers must run that before each
 * new punch.
 */
using System.Collections.Generic;
using UnityEngine;

public class Punch : MonoBehaviour
{
	Cat ownerCat;
	Cat collidedCat;
	List<Cat> collidedCatList = new List<Cat>();

	void Awake()
	{
		// The owner sits exactly five parents up, and moving the hand elsewhere in the hierarchy
		// breaks this lookup.
		ownerCat = transform.parent.parent.parent.parent.parent.GetComponent<Cat>();
	}

	public void ResetList()
    {
		collidedCatList.Clear();
    }

	void OnTriggerEnter(Collider collider)
	{
		if (collider.CompareTag("Cat"))
		{
			// punch collided with other cat

			collidedCat = collider.transform.parent.GetComponent<Cat>();

			if (collidedCat.isDead || collidedCat == ownerCat || (collidedCatList.Contains(collidedCat) && !ownerCat.isSpinning)) return;

            ownerCat.isMovingPunch = false;

            collidedCatList.Add(collidedCat);
			
			if (collidedCat.isSpinning || collidedCat.hasArmor)
			{
				if (collidedCat.hasArmor)
				{
					collidedCat.armorHitParticle.Play();
					collidedCat.armorHitParticle2.Play();
				}
					

				collidedCat.StartCoroutine(collidedCat.PushEffect(ownerCat.transform.position, ownerCat.bodySize, 1.0f));
			}
			else if (ownerCat.isInDoublePunchUltimate)
			{
				collidedCat.TakeDamage(ownerCat, ownerCat.catName, 1.0f, 2);
			}
			else
			{
                collidedCat.TakeDamage(ownerCat, ownerCat.catName, 1.0f, 1);
            }

		}
		else if (collider.CompareTag("Punch"))
		{
			collidedCat = collider.transform.parent.parent.parent.parent.parent.GetComponent<Cat>();

			// Both punches get this call, so each owner pushes the other. No hit list applies
			// here, so the push repeats on every contact.
			if (!collidedCat.isDead && !ownerCat.isDead)
			{
                ownerCat.isMovingPunch = false;
                collidedCat.StartCoroutine(collidedCat.PushEffect(ownerCat.transform.position, ownerCat.bodySize, 1.0f));
            }
		}
	}

	
}
