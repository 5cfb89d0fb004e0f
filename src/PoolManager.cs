using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of the arena's pieces. The pieces are its children; the active ones are on activeList.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance;
    public List<Transform> activeList = new List<Transform>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                activeList.Add(transform.GetChild(i));
            }
        }
    }

    public void Despawn(GameObject piece)
    {
        piece.SetActive(false);
        activeList.Remove(piece.transform);
    }

    /// <summary>
    /// Places and activates an inactive piece; nothing happens when every piece is out.
    /// </summary>
    public void Spawn(Vector3 position)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform piece = transform.GetChild(i);
            if (!piece.gameObject.activeSelf)
            {
                piece.position = position;
                piece.gameObject.SetActive(true);
                activeList.Add(piece);
                return;
            }
        }
    }
}
