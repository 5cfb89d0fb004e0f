using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that answers nearest-target queries for cats; the cats list is recreated empty in
/// Awake.
/// </summary>
public class AIManager : MonoBehaviour
{
    public static AIManager Instance;                    // Singleton instance
    public List<Cat> cats;                               // List of all cats in the game
    private float nearestDistance;
    private float tempDistance;
    private Cat nearestCat;
    private Vector3 nearestBoostPiece;
    private List<Transform> actives;
    private float nearestPieceDistance;

    // Use this for initialization
    void Awake()
    {
        // Singleton Setup
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Destroys only this component on a duplicate, leaving its GameObject in place.
            Destroy(this);
        }
        cats = new List<Cat>();
    }

    /// <summary>
    /// Method that is used by cats to get the closest cat 
    /// </summary>
    /// <param name="myPosition">Position of the cat that is requesting this method</param>
    /// <param name="myName">Name of the cat that is requesting this method</param>
    /// <returns>The closest cat represented as a Cat</returns>
    public Cat requestClosestCat(Vector3 myPosition, string myName, bool isCat)
    {
        // Needs at least two cats. The opposite of cats[0] and cats[1] seeds the search, and an
        // invisible or inactive seed becomes null at the largest distance, so any other cat beats it.
        if (isCat)
        {
            // Checking the first cat in the list to see if it's my name or not

            if (myName == cats[0].catName)
            {
                if (cats[1].isInvisible || !cats[1].gameObject.activeSelf)
                {
                    nearestCat = null;
                    nearestDistance = float.MaxValue;
                }
                else
                {
                    nearestCat = cats[1];
                    nearestDistance = Vector3.Distance(cats[1].transform.position, myPosition);
                }

            }
            else
            {
                if (cats[0].isInvisible || !cats[0].gameObject.activeSelf)
                {
                    nearestCat = null;
                    nearestDistance = float.MaxValue;
                }
                else
                {
                    nearestCat = cats[0];
                    nearestDistance = Vector3.Distance(cats[0].transform.position, myPosition);

                }
            }

            // Starts at 1, so cats[0] is only considered as the seed.
            for (int i = 1; i < cats.Count; i++)
            {
                if (cats[i].catName != myName && cats[i].gameObject.activeSelf)
                {
                    tempDistance = Vector3.Distance(cats[i].transform.position, myPosition);
                    if (tempDistance < nearestDistance && !cats[i].isInvisible)
                    {
                        nearestCat = cats[i];
                        nearestDistance = tempDistance;
                    }
                }
            }
        }
        else
        {
            // Without isCat, cats[0] is the seed; an inactive seed becomes null at the largest distance.
            nearestCat = cats[0].gameObject.activeSelf ? cats[0] : null;
            nearestDistance = nearestCat != null ? Vector3.Distance(cats[0].transform.position, myPosition) : float.MaxValue;
            for (int i = 1; i < cats.Count; i++)
            {
                if (cats[i].gameObject.activeSelf)
                {
                    tempDistance = Vector3.Distance(cats[i].transform.position, myPosition);
                    if (tempDistance < nearestDistance)
                    {
                        nearestCat = cats[i];
                        nearestDistance = tempDistance;
                    }
                }
            }
        }

        return nearestCat;

    }

    /// <summary>
    /// Method that is used by cats to get the closest boost piece 
    /// </summary>
    /// <returns>The closest piece represented as a Vector3</returns>
    public Vector3 requestClosestBoostPiece(Vector3 catPosition)
    {
        // Distances use only x and y. With no active pieces, the last found position is returned,
        // or zero if none was ever found.
        actives = PoolManager.Instance.activeList;
        if (actives.Count > 0)
        {
            nearestBoostPiece = actives[0].position;
            nearestPieceDistance = Vector2.Distance(actives[0].position, catPosition);
            for (int i = 1; i < actives.Count; i++)
            {
                if (Vector2.Distance(actives[i].position, catPosition) < nearestPieceDistance)
                {
                    nearestBoostPiece = actives[i].position;
                    nearestPieceDistance = Vector2.Distance(actives[i].position, catPosition);
                }
            }
        }
        return nearestBoostPiece;
    }
}
