/*
 * Keeps every CanvasGroup under this object, inactive ones and its own included, fully opaque by
 * setting alpha to 1 each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class FixPopupButtonAlpha : MonoBehaviour
{

    CanvasGroup canvasGroup;

    List<CanvasGroup> children;

    void Awake()
    {
        children = new List<CanvasGroup>(transform.GetComponentsInChildren<CanvasGroup>(true));
    }

    void Update()
    {
        for (int i = 0; i < children.Count; i++)
        {
            children[i].alpha = 1f;
        }
    }

}
