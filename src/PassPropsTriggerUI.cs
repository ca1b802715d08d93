/*
 * Shows passive-prop triggers for one character's status panel in a rotating set of
 * UIPassviePropUnit slots. As an observer of PassivePropsTriggerSub, onNotify ignores props
 * belonging to other characters and props whose passive_type is already shown in a slot. It then
 * offers the prop to the slot at cur_index and queues it if that slot refuses. Update retries the
 * head of the queue each frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solvenex
{
    public class PassPropsTriggerUI : MonoBehaviour, Observer
    {
        /// <summary>
        /// Must not be empty, since list_count is taken from it and cur_index is reduced modulo
        /// that count.
        /// </summary>
        public List<UIPassviePropUnit> props_item_list;
        int cur_index;
        int list_count;
        /// <summary>
        /// A first-in, first-out queue of props that a slot refused.
        /// </summary>
        List<Props> waitingList;
        UICharacterStatus charaStatus;

        void Start()
        {
            charaStatus = transform.parent.GetComponent<UICharacterStatus>();
            PassivePropsTriggerSub.GetInstance().addObserver(this);
            waitingList = new List<Props>();
            list_count = props_item_list.Count;
        }

        void Update()
        {
            // At most one queued prop is accepted per frame, and only the head is tried, so later
            // props wait behind it.
            int len = waitingList.Count;
            if (len <= 0)
            {
                return;
            }

            Props props = waitingList[0];
            if (props_item_list[cur_index].PropsTrigger(props))
            {
                // Advances round robin: with 3 slots, the slot after slot 2 is slot 0.
                cur_index = (cur_index + 1) % list_count;
                waitingList.Remove(props);
            }
        }

        public void onNotify(ObEvent obEvent)
        {
            ObEventType event_type = obEvent.type;
            switch (event_type)
            {
                case ObEventType.PassivePropsTrigger:
                    Props props = (Props)obEvent.obj;
                    if (props.owner == null)
                    {
                        return;
                    }
                    // Keeps only props owned by the character shown by the parent
                    // UICharacterStatus.
                    if (props.owner != charaStatus.owner)
                    {
                        return;
                    }
                    // Drops a prop whose passive type is already showing in any slot.
                    for (int i = 0; i < list_count; ++i)
                    {
                        if (props_item_list[i].props != null)
                        {
                            if (props_item_list[i].props.passive_type == props.passive_type)
                            {
                                return;
                            }
                        }
                    }
                    if (props_item_list[cur_index].PropsTrigger(props))
                    {
                        cur_index = (cur_index + 1) % list_count;
                    }
                    else
                    {
                        waitingList.Add(props);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unregisters from the trigger subject; OnDestroy calls this so the subject stops
        /// notifying a destroyed panel.
        /// </summary>
        public void ClearSelfFromSub()
        {
            PassivePropsTriggerSub.GetInstance().removeObserver(this);
        }

        void OnDestroy()
        {
            ClearSelfFromSub();
        }
    }
}
