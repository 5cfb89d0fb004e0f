/*
 * Lets the player step through the colors in GameManager.Instance.colorList for the default skin,
 * tinting seven Spine slots and a body image with the chosen entry. Each time the object is
 * enabled, a coroutine waits for the skeleton, finds the slots by name and applies the saved color
 * index. The next and previous handlers wrap the index around the list, store it through
 * SaveManager and repaint.
 */
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ColorSelector : MonoBehaviour
{
    private int colorId;
    public Image bodyColor;
    public SkeletonGraphic defaultSkinAnim;

    private Slot handTop;
    private Slot handFront;
    private Slot handTop2;
    private Slot handFront2;
    private Slot bandanaTop;
    private Slot bandanaSide;
    private Slot tail;

    private void OnEnable()
    {
        StartCoroutine(starter());
    }

    /// <summary>
    /// Runs again on every enable. The skeleton may not exist yet, so the slot lookups wait until
    /// it does. The slot fields stay null until this finishes, and SetSlotsColor depends on them.
    /// </summary>
    private IEnumerator starter()
    {
        yield return new WaitWhile(() => defaultSkinAnim.Skeleton == null);

        handTop = defaultSkinAnim.Skeleton.FindSlot("hand_top");
        handFront = defaultSkinAnim.Skeleton.FindSlot("hand");
        handTop2 = defaultSkinAnim.Skeleton.FindSlot("hand_top2");
        handFront2 = defaultSkinAnim.Skeleton.FindSlot("hand_front2");
        bandanaTop = defaultSkinAnim.Skeleton.FindSlot("default_bandana_top");
        bandanaSide = defaultSkinAnim.Skeleton.FindSlot("default_bandana_side");
        tail = defaultSkinAnim.Skeleton.FindSlot("default_tail");

        colorId = SaveManager.Instance.state.defaultSkinColorId;

        SetSlotsColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
    }

    public void getNextColor()
    {
        // Wraps forward to the first color: with four colors, index 3 becomes 0.
        if (colorId == GameManager.Instance.colorList.Count - 1)
        {
            colorId = 0;
        }
        else
        {
            colorId++;
        }

        // Stores the new index so it is restored on the next enable.
        SaveManager.Instance.SetDefaultSkinColor(colorId);
        SetSlotsColor(GameManager.Instance.colorList[colorId]);
    }

    public void getPrevColor()
    {
        // Wraps back to the last color: with four colors, index 0 becomes 3.
        if (colorId == 0)
        {
            colorId = GameManager.Instance.colorList.Count - 1;
        }
        else
        {
            colorId--;
        }

        SaveManager.Instance.SetDefaultSkinColor(colorId);
        SetSlotsColor(GameManager.Instance.colorList[colorId]);
    }

    /// <summary>
    /// Every target takes the colorList entry at colorId, so colorId must be updated before this is
    /// called.
    /// </summary>
    private void SetSlotsColor(Color color)
    {
        handTop.SetColor(GameManager.Instance.colorList[colorId]);
        handFront.SetColor(GameManager.Instance.colorList[colorId]);
        handTop2.SetColor(GameManager.Instance.colorList[colorId]);
        handFront2.SetColor(GameManager.Instance.colorList[colorId]);
        bandanaTop.SetColor(GameManager.Instance.colorList[colorId]);
        bandanaSide.SetColor(GameManager.Instance.colorList[colorId]);
        tail.SetColor(GameManager.Instance.colorList[colorId]);
        bodyColor.color = GameManager.Instance.colorList[colorId];
    }
}
