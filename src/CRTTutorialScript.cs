/*
 * Widens the first tutorial slide's text box to 1400 units when the language is Arabic.
 */
using UnityEngine;

public class CRTTutorialScript : MonoBehaviour {

    public RectTransform slideOneTextRect;

    void Awake() {
        if (Strings.currentLanguage == "Arabic") {
            slideOneTextRect.sizeDelta = new Vector2(1400f, slideOneTextRect.sizeDelta.y);
        }
    }

}
