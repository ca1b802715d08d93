/*
 * Recursive helpers that apply a change to a GameObject and then call themselves on each direct
 * child, so the whole hierarchy is changed depth-first. Depending on the method, they set the
 * layer, the SpriteRenderer sorting layer, order and material, or replace sprites with UI Images.
 * Objects without a SpriteRenderer get only the layer change, where there is one, and their
 * children are still visited.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameObjectProcessor
{
	/// <summary>
	/// A null material and an order of -1 leave those values unchanged; the sorting layer name is
	/// always assigned.
	/// </summary>
	public static void ChangeObjectSortingLayer(GameObject obj, string layerName, Material material = null, int order = -1)
    {
        SpriteRenderer spriteRender = obj.GetComponent<SpriteRenderer>();
        if (null != spriteRender)
        {
            spriteRender.sortingLayerName = layerName;
            if (material != null)
            {
                spriteRender.material = material;
            }
            if (order != -1)
            {
                spriteRender.sortingOrder = order;
            }
        }

        foreach (Transform child_transform in obj.transform)
        {
            ChangeObjectSortingLayer(child_transform.gameObject, layerName, material, order);
        }
    }

    /// <summary>
    /// LayerMask.NameToLayer looks up the layer index by name again for each object visited.
    /// </summary>
    public static void ChangeObjectLayer(GameObject obj, string layerName)
    {
        obj.layer = LayerMask.NameToLayer(layerName);
        foreach (Transform child_transform in obj.transform)
        {
            ChangeObjectLayer(child_transform.gameObject, layerName);
        }
    }

    /// <summary>
    /// Unlike ChangeObjectSortingLayer, this overload assigns order and material unconditionally.
    /// The defaults therefore set every sprite to order 0 and pass the material as given, including
    /// null.
    /// </summary>
    public static void ChangeObjectLayer(GameObject obj, string layerName, string sortingLayer, Material material = null, int order = 0)
    {
        SpriteRenderer spriteRender = obj.GetComponent<SpriteRenderer>();

        obj.layer = LayerMask.NameToLayer(layerName);

        if (null != spriteRender)
        {

            spriteRender.sortingLayerName = sortingLayer;

            spriteRender.sortingOrder = order;

            spriteRender.material = material;
        }

        foreach (Transform child_transform in obj.transform)
        {
            ChangeObjectLayer(child_transform.gameObject, layerName, sortingLayer, material, order);
        }
    }

    /// <summary>
    /// Adds order to each sprite's current sortingOrder instead of replacing it, so the sprites
    /// keep their relative order. Example: a sprite at order 5 with order 10 becomes 15, or 15 -
    /// 100 = -85 if it was on the Background sorting layer.
    /// </summary>
    public static void ChangeObjectLayerAddUp(GameObject obj, string layerName, string sortingLayer, Material material = null,int order = 0)
    {
        SpriteRenderer spriteRender = obj.GetComponent<SpriteRenderer>();
        
        obj.layer = LayerMask.NameToLayer(layerName);

        if (null != spriteRender)
        {
            int sortingOrder = spriteRender.sortingOrder + order;

            // The old sorting layer name is checked before it is overwritten below; moving the
            // check after that assignment would test the new layer instead.
            if (spriteRender.sortingLayerName.Equals("Background"))
            {
                sortingOrder -= 100;
            }

            spriteRender.sortingLayerName = sortingLayer;

            spriteRender.sortingOrder = sortingOrder;

            spriteRender.material = material;
        }

        foreach (Transform child_transform in obj.transform)
        {
            ChangeObjectLayerAddUp(child_transform.gameObject, layerName, sortingLayer, material, order);
        }
    }

    /// <summary>
    /// Converts sprites to UI Images in place. The local position is scaled by 100, the Image takes
    /// the sprite at its native size, and the SpriteRenderer is destroyed. Example: local position
    /// (0.5, -1, 0) becomes (50, -100, 0).
    /// </summary>
    public static void ChangeObjectToUI(GameObject obj)
    {
        SpriteRenderer spriteRender = obj.GetComponent<SpriteRenderer>();
        if (null != spriteRender)
        {
            var p = obj.transform.localPosition;
            obj.transform.localPosition = p * 100;
            Image image = obj.AddComponent<Image>();
            image.sprite = spriteRender.sprite;
            image.SetNativeSize();
            // Object.Destroy takes effect at the end of the frame, so the SpriteRenderer still
            // exists while the children are processed.
            GameObject.Destroy(spriteRender);
        }

        foreach (Transform child_transform in obj.transform)
        {
            ChangeObjectToUI(child_transform.gameObject);
        }
    }
}
