/*
 * Shows or hides one menu screen by setting the Animator's In and Out bools, the CanvasGroup's
 * interaction and raycast blocking and every direct child's active state, and by calling the
 * optional onAction or offAction hook.
 */
using UnityEngine;

public class MenuScreenAnimController : MonoBehaviour
{
    private Animator animator;
    private CanvasGroup canvasGroup;

    public System.Action onAction;
    public System.Action offAction;

    private bool isOn;

    void Awake()
    {
        animator = GetComponent<Animator>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    public void On()
    {
        // Covers On arriving before Unity has run Awake on this component.
        if (!(bool)animator)
        {
            Awake();
        }

        animator.SetBool("In", true);
        animator.SetBool("Out", false);
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
        }

        if (onAction != null)
        {
            onAction();
        }

        isOn = true;
    }

    public void Off()
    {
        if (!(bool)animator)
        {
            Awake();
        }

        animator.SetBool("In", false);
        animator.SetBool("Out", true);
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        // offAction fires only on an on-to-off change, and before the children are deactivated.
        if (isOn && offAction != null)
        {
            offAction();
        }

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        isOn = false;
    }
}
