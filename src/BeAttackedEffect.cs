/*
 * Plays a short hit flash on this object's sprite: Show resets it to its starting scale and
 * colour, then each frame grows the sprite, fades it once it is large enough, and hides it past a
 * size limit. Start records the starting scale and colour and hides the object, so Show depends on
 * Start having already run.
 */
using UnityEngine;

public class BeAttackedEffect : MonoBehaviour {


    Vector3 old_sacle;
    Color old_color;

    SpriteRenderer spriteRender;
    
	// Use this for initialization
	void Start () {

        old_sacle = transform.localScale;
        spriteRender = gameObject.GetComponent<SpriteRenderer>();
        old_color = spriteRender.color;
        gameObject.SetActive(false);
	}
	
    bool m_isShow;
	// Update is called once per frame
	void Update () {

        if (m_isShow)
        {
            // Scale grows by 0.05 per frame, so from a scale of 1 it reaches 1.1 after about two
            // frames and passes 1.2 after about five.
            transform.localScale = transform.localScale + new Vector3(0.05f, 0.05f, 0);
            if (transform.localScale.x > 1.2f)
            {
                Hide();
            }
            // From 1.1 on, alpha drops by 0.1 each frame, so only a few frames of fading happen
            // before the size check hides the object.
            if (transform.localScale.x >= 1.1f) {
                spriteRender.color = new Color(spriteRender.color.r, spriteRender.color.g, spriteRender.color.b, spriteRender.color.a - 0.1f);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        m_isShow = true;
        transform.localScale = old_sacle;
        spriteRender.color = old_color;
    }

    private void Hide()
    {
        gameObject.SetActive(false);
        m_isShow = false;
    }
}
