using UnityEngine;

namespace Solvenex
{
    /// <summary>
    /// A ball in the scene: a hero who runs into it keeps it at his feet (isKeepFootball) until
    /// he attacks, which kicks it away in the direction he faces; it then rolls and slows down.
    /// </summary>
    public class Football : MonoBehaviour
    {
        public float kick_speed = 8f;

        /// <summary>
        /// Speed lost a second while it rolls.
        /// </summary>
        public float friction = 6f;

        public Vector3 keep_offset = new Vector3(0.4f, -0.1f, 0f);

        private Hero keeper;
        private Vector3 velocity;
        private float no_catch_timer;

        public void HeroGetBall(Hero hero)
        {
            if (hero == null || no_catch_timer > 0f)
            {
                return;
            }
            if (keeper != null && keeper != hero)
            {
                keeper.isKeepFootball = false;
                keeper.football = null;
            }
            keeper = hero;
            velocity = Vector3.zero;
            hero.isKeepFootball = true;
            hero.football = this;
        }

        public void HeroKickBall()
        {
            if (keeper == null)
            {
                return;
            }
            velocity = new Vector3(keeper.getDir() * kick_speed, 0f, 0f);
            keeper.isKeepFootball = false;
            keeper.football = null;
            keeper = null;
            // The kicker does not catch his own ball again at once.
            no_catch_timer = 0.5f;
        }

        void Update()
        {
            if (no_catch_timer > 0f)
            {
                no_catch_timer -= Time.deltaTime;
            }
            if (keeper != null)
            {
                Vector3 offset = keep_offset;
                offset.x *= keeper.getDir();
                transform.position = keeper.transform.position + offset;
                return;
            }
            if (velocity.sqrMagnitude > 0f)
            {
                transform.position += velocity * Time.deltaTime;
                float speed = Mathf.Max(0f, velocity.magnitude - friction * Time.deltaTime);
                velocity = velocity.normalized * speed;
            }
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("hero_shadow") && other.attachedRigidbody != null)
            {
                HeroGetBall(other.attachedRigidbody.GetComponent<Hero>());
            }
        }
    }
}
