/**
 * Adapts the sprite of a UI Image. 
 * Removes the one-pixel edge of ".9" sprites. 
 */

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class SpriteAdapter : MonoBehaviour 
{
	void Awake ()
	{
		Image img = GetComponent<Image>();
		if (img == null) return;
		Sprite sprite = img.sprite;
		if (sprite == null) return;
		
		// Only sprites named with a ".9" suffix get trimmed.
		bool firstBitRemoved = sprite.name.EndsWith(".9");
		if (!firstBitRemoved) return;
		
		RemoveSpriteEdge(img, sprite, "SpriteAdapter.Awake: RemoveSpriteEdge: ");
	}

	public static Sprite RemoveSpriteEdge(Image image, Sprite sprite, string debugInfo)
	{
		Rect rect = sprite.rect;
		// Only rects starting at x 0 are trimmed, so a sprite already moved to x 1 is not shrunk
		// again.
		if (rect.xMin != 0) return sprite;
		
		int pixels = 1;
		// For example, a 64x32 rect at 0,0 becomes 62x30 at 1,1, and each border side loses one
		// pixel.
		rect.Set(rect.x + pixels, rect.y + pixels, rect.width - pixels * 2, rect.height - pixels * 2);
		
		string newName = sprite.name + "_extruded";
		Vector4 border = sprite.border;
		border.Set(border.x - pixels, border.y - pixels, border.z - pixels, border.w - pixels);
		
		// The new sprite reuses the original texture and replaces the image's sprite.
		sprite = Sprite.Create(sprite.texture, rect, sprite.pivot, sprite.pixelsPerUnit, 0, SpriteMeshType.Tight, border);
		
		sprite.name = newName;
		
		image.sprite = sprite;

		return sprite;
	}
}
