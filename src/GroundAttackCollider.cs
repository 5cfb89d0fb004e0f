/*
 * Applies a cat's ground attack to other cats that enter its trigger, finding the owner on its
 * parent at Awake and each target on the parent of the collider it touches. Each activation hits a
 * given cat only once, because the list is cleared on enable. Spinning or armored targets are
 * pushed away from the owner instead of being damaged.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GroundAttackCollider : MonoBehaviour
{
	

	Cat ownerCat;
	Cat collidedCat;
	List<Cat> collidedCatList = new List<Cat>();

    private void Awake()
    {
        ownerCat = transform.parent.GetComponent<Cat>();
    }

    public void OnEnable()
    {
        collidedCatList.Clear();
    }

    void OnTriggerEnter(Collider collision)
	{
		if (!collision.CompareTag("Cat")) return;

		// close combat attack collided with other cat

		collidedCat = collision.transform.parent.GetComponent<Cat>();

		// A spinning owner skips the already-hit check, so it can hit the same cat again on each
		// new contact.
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
		else
		{
			collidedCat.TakeDamage(ownerCat, ownerCat.catName, 1.5f, 1);
		}
	}
}
