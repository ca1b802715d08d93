/*
 * Two base classes for Photon serialization views that tie a component to an Entity and its
 * EntityStatePun. Each Start uses the assigned entity or falls back to one on the same object and
 * caches its state, and ChangeEntity rebinds both at runtime. The frequent view's serialize method
 * does nothing, while the infrequent one first makes sure the state is cached.
 */
using UnityEngine;

namespace Solvenex{
    public class EntityFrequentlyChangeSerializeView : Photon.MonoBehaviour
    {
        protected EntityStatePun entity_state;
        public Entity entity;

        protected virtual void Start()
        {
            if (entity == null)
            {
                entity = GetComponent<Entity>();
            }
            // entity_state is cached once, so assigning entity directly later does not update it;
            // use ChangeEntity for that.
            entity_state = entity.entity_state;
        }

        public void ChangeEntity(Entity new_entity)
        {
            entity = new_entity;
            entity_state = entity.entity_state;
        }

        protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {

        }

    }

    public class EntityInfrequentlyChangeSerializeView : Photon.MonoBehaviour
    {
        public Entity entity;

        protected EntityStatePun entity_state;

        protected virtual void Start()
        {
            if (entity == null)
            {
                entity = GetComponent<Entity>();
            }
            entity_state = entity.entity_state;
        }

        public void ChangeEntity(Entity new_entity)
        {
            entity = new_entity;
            entity_state = entity.entity_state;
        }

        protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Serialization can run before Start has cached the state, so the entity and state are
            // looked up here on demand; this replaces any assigned entity with the one on this
            // object.
            if (entity_state == null)
            {
                entity = GetComponent<Entity>();
                entity_state = entity.entity_state;
            }
        }
    }
}
