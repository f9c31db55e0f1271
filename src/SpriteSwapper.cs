/*
 * Cycles the Image's sprite through the list once a second and wraps back to the first. The first
 * swap, one second after Start, shows the second sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapper : MonoBehaviour
{
    public List<Sprite> sprites = new List<Sprite>();
    private Image image;
    private int index = 0;

	// Use this for initialization
	void Start ()
    {
        image = GetComponent<Image>();
        Invoke("SwapSprite", 1f);
    }

    private void SwapSprite()
    {
        index++;
        if (index == sprites.Count)
            index = 0;
        image.sprite = sprites[index];
        Invoke("SwapSprite", 1f);
    }
}
