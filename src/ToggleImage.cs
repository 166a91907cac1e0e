/*
 * Sets the image to onSprite for true and offSprite for false; does nothing without an image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleImage : MonoBehaviour {
    public Image image;
    public Sprite onSprite;
    public Sprite offSprite;

    public void SwapSprite (bool enabled) {
        if (image != null) {
            image.sprite = (!enabled) ? offSprite : onSprite;
        }
    }
}
