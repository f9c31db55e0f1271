/*
 * Adjusts two tutorial UI elements by language and platform: a rect used only in Hungarian is
 * removed for other languages or nudged on iOS, and in Arabic a question-mark element is moved
 * half a second later.
 */
using UnityEngine;
using UnityEngine.UI;

public class NBackTutorialScript : MonoBehaviour
{
    public RectTransform hungarianExtraRectTransform;
    public RectTransform stageFiveQMark;

    void Start()
    {
        // Delete extra rect if not Hungarian. Else, move it over to ease button availability.
        if (Strings.currentLanguage != "Hungarian")
        {
            Destroy(hungarianExtraRectTransform.gameObject);
        }
        else if (AppManager.PlatformType == AppManager.PlatformTypes.IOS)
        {
            // position is in world space, so the shift of 4 is in world units and not in the
            // parent's local units.
            hungarianExtraRectTransform.position = new Vector3(hungarianExtraRectTransform.position.x + 4f, hungarianExtraRectTransform.position.y, hungarianExtraRectTransform.position.z);
        }

        if (Strings.currentLanguage == "Arabic")
        {
            // Invoke finds the method by its string name, so renaming SetQmarkPos breaks this call
            // with no compile error.
            Invoke("SetQmarkPos", 0.5f);
        }
    }

    private void SetQmarkPos()
    {
        if (AppManager.UsePhoneVisuals)
        {
            // Phone visuals are checked first, so a phone layout on Android gets -100 and not -20.
            // The two-argument Vector3 sets z to 0.
            stageFiveQMark.localPosition = new Vector3(-100f, stageFiveQMark.localPosition.y);
        }
        else if (AppManager.PlatformType == AppManager.PlatformTypes.Android)
        {
            stageFiveQMark.localPosition = new Vector3(-20f, stageFiveQMark.localPosition.y);
        }
        else
        {
            stageFiveQMark.localPosition = new Vector3(0f, stageFiveQMark.localPosition.y);
        }
    }
}
