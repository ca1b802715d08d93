/*
 * Drives a horizontal bag carousel of item slots plus a fading item description. UpdateItemList
 * assigns a list of items to the slot objects in a ring starting two before the centered slot, and
 * puts each slot at a recorded rest position. NextItem and PreItem refresh the slots and then
 * start a 0.3 second slide. LateUpdate advances that slide frame by frame until current_index
 * moves one step. ShowItemIntro shows text that stays opaque for 3 seconds and then fades over 0.5
 * seconds, while the _Other methods fill slots in plain list order and ChangeBagSize shrinks the
 * ring.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

namespace Solvenex
{
    public class BagUI : MonoBehaviour
    {
        /// <summary>
        /// Slot objects in left-to-right layout order. Awake copies their count into item_conut,
        /// and the slide code reads rest positions 0 to 4, so at least five slots are expected.
        /// </summary>
        public List<UIBagItemUnit> item_list;
        private int item_conut = 5;
        private int current_index;
        /// <summary>
        /// Only one of next_move and pre_move is set at a time, because NextItem and PreItem refuse
        /// to start while either is true.
        /// </summary>
        private bool next_move = false;
        private bool pre_move = false;

        private float max_scale = 1f;
        private float min_scale = 0.8f;
        /// <summary>
        /// PreMoving adds this gap to its slide distances; NextMoving adds a literal 15 instead.
        /// </summary>
        private float interval_width = 10f;

        private Vector2 big_size = new Vector2(100, 100);
        /// <summary>
        /// Used only to compute slide distances in NextMoving and PreMoving.
        /// </summary>
        private Vector2 small_size = new Vector2(80, 80);

        private float moveTimer = 0;
        private float moveTime = 0.3f;
        /// <summary>
        /// Rest local positions of each slot, captured once in Start. UpdateItemList snaps the
        /// slots back to these before every slide.
        /// </summary>
        private List<Vector3> start_pos_list;

        [NonSerialized]
        public Hero owner;
        
        private void Awake()
        {
            // Replaces the default of 5 with the actual slot count, so all ring arithmetic wraps
            // at the list size.
            item_conut = item_list.Count;
        }
        private void Start()
        {
            // Of the five rest positions, position 2 is the centered, full-size one. current_index
            // names the item_list entry that sits there.
            current_index = 2;
            start_pos_list = new List<Vector3>();
            for (int i = 0; i < item_conut; ++i)
            {
                start_pos_list.Add(item_list[i].transform.localPosition);
            }

            // Looked up by this exact child name. If the child is absent, Find returns null and
            // this line throws.
            intro_text = transform.Find("ItenIntro").GetComponent<TextMeshProUGUI>();
        }

        private void LateUpdate()
        {
            // Because this runs in LateUpdate, slide positions are written after every Update call
            // of the frame.
            if(next_move)
            {
                NextMoving();
            }
            if(pre_move)
            {
                PreMoving();
            }

            if(isShowIntro)
            {
                // The text stays fully opaque until showIntroTimer drops to zero, and then
                // hideIntroTimer drives the fade.
                showIntroTimer -= Time.deltaTime;
                if(showIntroTimer <= 0)
                {
                    hideIntroTimer += Time.deltaTime;
                    if(hideIntroTimer >= hideIntroTime)
                    {
                        hideIntroTimer = hideIntroTime;
                        isShowIntro = false;
                    }
                    // Alpha follows cos over a quarter turn, from 1 down to 0. At hideIntroTimer
                    // 0.25 of 0.5 it is cos(π/4), about 0.71. The clamp above ends the fade on the
                    // last frame.
                    float t = (float)(Math.Cos(hideIntroTimer / hideIntroTime * Mathf.PI / 2));
                    intro_text.color = new Color(1, 1, 1, t);
                }
            }
        }
        
        public void UpdateItemList(List<Item> list, Dictionary<string, ObscuredInt> supply_stack)
        {
            // This local shadows the field. The loop runs over the passed list's length while the
            // wrap below uses the ring size, so the list must not be longer than start_pos_list.
            int item_conut = list.Count;
            // Filling starts two before the center so that list[2] lands on the centered item.
            // With current_index 0 and five slots, list[0] goes to item 3 and list[2] goes to item
            // 0.
            int index = PrePreIndex;
            
            if (next_move)
            {
                // During a forward slide, starting one before current_index puts list[2] on
                // NextIndex, the item that becomes centered when the slide ends.
                index = PreIndex;
            }
            else if(pre_move)
            {
                // During a backward slide the start is three before current_index, wrapping from 0
                // to the last slot, so list[2] lands on PreIndex, the upcoming center.
                if (PrePreIndex == 0)
                {
                    index = this.item_conut-1;
                }   
                else
                {
                    index = PrePreIndex-1;
                }
            }

            ResetItemList();
            for (int i = 0; i < item_conut; ++i)
            {
                if (null == list[i])
                {
                    item_list[index].SetItem(null, 1);
                }
                else
                {
                    if (supply_stack.ContainsKey(list[i].itemName))
                    {
                        item_list[index].SetItem(list[i].icon, supply_stack[list[i].itemName]);
                    }
                    else
                    {
                        item_list[index].SetItem(list[i].icon, 1);
                    }
                }

                // Each slot is snapped to the rest position of its list place, which undoes any
                // offset left by an earlier slide.
                item_list[index].transform.localPosition = start_pos_list[i];
                index = (index+1)%this.item_conut;
            }
        }

        public bool NextItem(List<Item> list, Dictionary<string, ObscuredInt> supply_stack)
        {
            // A request made during a slide returns false without touching slots or timers.
            if (next_move || pre_move)
            {
                return false;
            }

            // Slots are refilled and reset to rest positions before the flag is set, so the slide
            // starts from the current list.
            UpdateItemList(list, supply_stack);
            
            next_move = true;
            moveTimer = 0;
            return true;
        }
        public bool PreItem(List<Item> list, Dictionary<string, ObscuredInt> supply_stack)
        {
            if (next_move || pre_move)
            {
                return false;
            }

            UpdateItemList(list, supply_stack);
            
            pre_move = true;
            moveTimer = 0;
            return true;
        }


        private int NextIndex
        {
            get
            {
                // With five slots and current_index 4, NextIndex is 0 and NextNextIndex is 1.
                return (current_index + 1) % item_conut;
            }
        }

        private int NextNextIndex
        {
            get
            {
                return (current_index + 2) % item_conut;
            }
        }

        private int PreIndex
        {
            get
            {
                // Wraps backward by hand, so current_index 0 gives the last slot.
                int index = current_index;
                if (current_index == 0)
                {
                    index = item_conut-1;
                }   
                else
                {
                    index = current_index-1;
                }

                return index;
            }
        }

        private int PrePreIndex
        {
            get
            {
                // Steps two back with wrap. For five slots, 0 gives 3, 1 gives 4 and 3 gives 1.
                int index = current_index;
                if (current_index == 0)
                {
                    index = item_conut-2;
                }   
                else if(current_index == 1)
                {
                    index = item_conut-1;
                }
                else
                {
                    index = current_index-2;
                }

                return index;
            }
        }
        /// <summary>
        /// Shifts the visible slots left one step while the center item shrinks from 1 to 0.8 and
        /// its right neighbour grows from 0.8 to 1. Positions are offsets from the rest positions,
        /// so the slide assumes the slots start there.
        /// </summary>
        private void NextMoving()
        {
            moveTimer += Time.deltaTime;
            if (moveTimer >= moveTime)
            {
                moveTimer = moveTime;
            }
            // Ease-out curve: rate climbs quickly, then slows, and reaches exactly 1 once
            // moveTimer is clamped to moveTime.
            float rate = Mathf.Sin((moveTimer / moveTime) * Mathf.PI / 2);
            float scale_t = rate * (max_scale-min_scale);
            // At rate 1, x_t1 is (80+100)/2+15 = 105 and x_t2 is 80+15 = 95.
            float x_t1 = rate * ((small_size.x+big_size.x)/2 + 15f);
            float x_t2 = rate * (small_size.x + 15f);
            float x1, x2;
            Vector3 pos, scale;

            // Both shifts are snapped to the pixelToUnits grid. x1 holds the rounded 95-based
            // shift and x2 the rounded 105-based one, while the slot at rest position 1 uses x_t2
            // as is.
            x1 = RoundToNearestPixel(x_t2);
            x2 = RoundToNearestPixel(x_t1);
            
            pos = start_pos_list[1];
            pos.x -= x_t2;
            item_list[PreIndex].transform.localPosition = pos;
            
            pos = start_pos_list[2];
            pos.x -= x2;
            scale = new Vector3(max_scale, max_scale, 1);
            scale.x -= scale_t;
            scale.y -= scale_t;
            item_list[current_index].ScaleItem(scale);
            item_list[current_index].transform.localPosition = pos;

            pos = start_pos_list[3];
            pos.x -= x2;
            scale = new Vector3(min_scale, min_scale, 1);
            scale.x += scale_t;
            scale.y += scale_t;
            item_list[NextIndex].ScaleItem(scale);
            item_list[NextIndex].transform.localPosition = pos;

            pos = start_pos_list[4];
            pos.x -= x1;
            item_list[NextNextIndex].transform.localPosition = pos;

            // The center passes to the next item only on the final frame. Every earlier frame
            // positions the slots around the old current_index.
            if (moveTimer >= moveTime)
            {
                current_index = NextIndex;
                next_move = false;
            }
        }

        /// <summary>
        /// Mirrors NextMoving but slides right, with shifts of rate times 100 and rate times 90
        /// from interval_width 10. The left neighbour grows to full size, and current_index steps
        /// back when the slide ends.
        /// </summary>
        private void PreMoving()
        {
            moveTimer += Time.deltaTime;
            if (moveTimer >= moveTime)
            {
                moveTimer = moveTime;
            }
            float rate = Mathf.Sin((moveTimer / moveTime) * Mathf.PI / 2);
            float scale_t = rate * (max_scale-min_scale);
            float x_t1 = rate * ((small_size.x+big_size.x)/2 + interval_width);
            float x_t2 = rate * (small_size.x + interval_width);
            
            float x1 = RoundToNearestPixel(x_t2);
            float x2 = RoundToNearestPixel(x_t1);
            Vector3 pos, scale;
            
            pos = start_pos_list[3];
            pos.x += x1;
            item_list[NextIndex].transform.localPosition = pos;

            pos = start_pos_list[2];
            pos.x += x2;
            scale = new Vector3(max_scale, max_scale, 1);
            scale.x -= scale_t;
            scale.y -= scale_t;
            item_list[current_index].ScaleItem(scale);
            item_list[current_index].transform.localPosition = pos;

            pos = start_pos_list[1];
            pos.x += x_t1;
            scale = new Vector3(min_scale, min_scale, 1);
            scale.x += scale_t;
            scale.y += scale_t;
            item_list[PreIndex].ScaleItem(scale);
            item_list[PreIndex].transform.localPosition = pos;

            pos = start_pos_list[0];
            pos.x += x1;
            item_list[PrePreIndex].transform.localPosition = pos;

            if (moveTimer >= moveTime)
            {
                current_index = PreIndex;
                pre_move = false;
            }
        }
        
        /// <summary>
        /// Snaps a distance to a grid of 1/pixelToUnits. With 100, 34.9965 becomes 3499.65, rounds
        /// to 3500 and returns 35.
        /// </summary>
        public float RoundToNearestPixel(float unityUnits) {
            float valueInPixels = unityUnits * this.pixelToUnits;
            valueInPixels = Mathf.Round(valueInPixels);
            float roundedUnityUnits = valueInPixels * (1 / this.pixelToUnits);
            return roundedUnityUnits;
        }
        
        public float pixelToUnits = 100;


        private TextMeshProUGUI intro_text;
        private string item_intro;
        private bool isShowIntro = false;
        private float showIntroTimer = 0;
        private float showIntroTime = 3;
        private float hideIntroTimer = 0;
        private float hideIntroTime = 0.5f;

        private void ResetItemList()
        {
        }

        /// <summary>
        /// Restarts the display even while a fade is running: the text turns opaque, the 3 second
        /// hold restarts and the fade timer returns to 0.
        /// </summary>
        public void ShowItemIntro(string name, string intro)
        {
            // Turns the two-character sequence backslash-n in the stored text into a real line
            // break.
            intro = intro.Replace("\\n", "\n");
            intro_text.text = name + "\n" + intro;
            isShowIntro = true;
            showIntroTimer = showIntroTime;
            hideIntroTimer = 0;
            intro_text.color = Color.white;
        
            var tarPos = intro_text.rectTransform.anchoredPosition;
            tarPos.x += name.Length * intro_text.fontSize / 2;
        }
        

        #region So
        
        /// <summary>
        /// Clears the slots in the ring only up to item_conut, so slots beyond a reduced bag size
        /// keep their content.
        /// </summary>
        private void ResetItemList_Other()
        {
            for (int i = 0; i < item_conut; ++i)
            {
                item_list[i].SetItem(null, 1);
            }
        }
        /// <summary>
        /// Fills slots in list order from index 0, with no center offset and no repositioning. The
        /// list length must not exceed item_list's count.
        /// </summary>
        public void UpdateItemList_Other(List<Item> list, Dictionary<string, ObscuredInt> supply_stack)
        {
            ResetItemList_Other();
            
            int item_conut = list.Count;
            for (int i = 0; i < item_conut; ++i)
            {
                if (null == list[i])
                {
                    item_list[i].SetItem(null, 1);
                }
                else
                {
                    // Stackable items show their stored count. Other items pass 1, which the slot
                    // shows as no number.
                    if(supply_stack.ContainsKey(list[i].itemName))
                    {
                        item_list[i].SetItem(list[i].icon, supply_stack[list[i].itemName]);
                    }
                    else
                    {
                        item_list[i].SetItem(list[i].icon, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the ring size used by all index math and shows only the first size slots. size must
        /// not exceed item_list's count.
        /// </summary>
        public void ChangeBagSize(int size)
        {
            item_conut = size;
            for(int i = 0; i < size; i++)
            {
                item_list[i].gameObject.SetActive(true);
            }

            for(int i = size; i < item_list.Count; i++)
            {
                item_list[i].gameObject.SetActive(false);
            }
        }


        #endregion
    }
}
